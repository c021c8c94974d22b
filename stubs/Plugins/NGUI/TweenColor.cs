// Stand-in for the NGUI user-interface plug-in: tweens the colour of a widget.
using UnityEngine;

/// <summary>
/// Tweens the colour of the widget on its object.
/// </summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>
	/// Colour kept when the object has no widget.
	/// </summary>
	private Color _ownColor = Color.white;

	/// <summary>
	/// The colour of the widget on the object.
	/// </summary>
	public Color value
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			return widget != null ? widget.color : _ownColor;
		}
		set
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.color = value;
				return;
			}
			_ownColor = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = new Color(Mathf.Lerp(from.r, to.r, factor), Mathf.Lerp(from.g, to.g, factor),
			Mathf.Lerp(from.b, to.b, factor), Mathf.Lerp(from.a, to.a, factor));
	}

	/// <summary>
	/// Tweens the object's colour from what it is now to the given colour.
	/// </summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		tween.from = tween.value;
		tween.to = color;
		tween.FinishIfInstant();
		return tween;
	}
}
