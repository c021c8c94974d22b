// Stand-in for the NGUI user-interface plug-in: tweens an object from one transform to another.
using UnityEngine;

/// <summary>
/// Tweens the position, rotation and local scale of its object from those of "from" to those
/// of "to". With no "from", it starts from where the object was when it first ran.
/// </summary>
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	private bool _hasStart;
	private Vector3 _startPosition;
	private Quaternion _startRotation;
	private Vector3 _startScale;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null)
		{
			return;
		}

		if (from != null)
		{
			_startPosition = from.position;
			_startRotation = from.rotation;
			_startScale = from.localScale;
		}
		else if (!_hasStart)
		{
			_hasStart = true;
			_startPosition = transform.position;
			_startRotation = transform.rotation;
			_startScale = transform.localScale;
		}

		transform.position = Vector3.Lerp(_startPosition, to.position, factor);
		transform.rotation = Quaternion.Slerp(_startRotation, to.rotation, factor);
		transform.localScale = Vector3.Lerp(_startScale, to.localScale, factor);
	}
}
