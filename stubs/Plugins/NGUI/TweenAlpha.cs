// Stand-in for the NGUI user-interface plug-in: tweens the alpha of a widget or panel.
using UnityEngine;

/// <summary>
/// Tweens the alpha of the widget on its object, or else of the panel there.
/// </summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	/// <summary>
	/// Alpha kept when the object has neither a widget nor a panel.
	/// </summary>
	private float _ownAlpha = 1f;

	/// <summary>
	/// The alpha of the widget (or panel) on the object.
	/// </summary>
	public float value
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				return widget.color.a;
			}
			UIPanel panel = GetComponent<UIPanel>();
			return panel != null ? panel.alpha : _ownAlpha;
		}
		set
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.color.a = value;
				return;
			}
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.alpha = value;
				return;
			}
			_ownAlpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
