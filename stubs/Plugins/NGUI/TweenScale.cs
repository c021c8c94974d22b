// Stand-in for the NGUI user-interface plug-in: tweens the local scale of an object.
using UnityEngine;

/// <summary>
/// Tweens the local scale of its object.
/// </summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	/// <summary>
	/// The object's local scale.
	/// </summary>
	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Vector3.Lerp(from, to, factor);
	}

	/// <summary>
	/// Tweens the object's local scale from what it is now to the given one.
	/// </summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = tween.value;
		tween.to = scale;
		tween.FinishIfInstant();
		return tween;
	}
}
