// Stand-in for the NGUI user-interface plug-in: a text widget. Nothing is drawn; the label keeps
// its text and its style settings.
using UnityEngine;

/// <summary>
/// A widget that shows a text.
/// </summary>
public class UILabel : UIWidget
{
	/// <summary>
	/// The outline or shadow drawn around the glyphs.
	/// </summary>
	public enum Effect
	{
		None,
		Shadow,
		Outline
	}

	public string text = string.Empty;
	public int fontSize = 16;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public bool applyGradient;
}
