// Stand-in for the NGUI user-interface plug-in: tweens the local position of an object.
using UnityEngine;

/// <summary>
/// Tweens the local position of its object.
/// </summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}

	/// <summary>
	/// Tweens the object's local position from where it is now to the given one.
	/// </summary>
	public static TweenPosition Begin(GameObject go, float duration, Vector3 position)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = position;
		tween.FinishIfInstant();
		return tween;
	}
}
