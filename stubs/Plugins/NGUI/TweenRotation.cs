// Stand-in for the NGUI user-interface plug-in: tweens the local rotation of an object.
using UnityEngine;

/// <summary>
/// Tweens the local rotation of its object between two sets of Euler angles.
/// </summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}
}
