// Stand-in for the NGUI user-interface plug-in: a sprite widget. Nothing is drawn; the sprite
// keeps the name of its atlas sprite and its fill amount.
using UnityEngine;

/// <summary>
/// A widget that shows a sprite of an atlas, by name.
/// </summary>
public class UISprite : UIWidget
{
	public string spriteName;

	private float _fillAmount = 1f;

	/// <summary>
	/// Part of the sprite shown, from 0 (none) to 1 (all).
	/// </summary>
	public float fillAmount
	{
		get { return _fillAmount; }
		set { _fillAmount = Mathf.Clamp01(value); }
	}
}
