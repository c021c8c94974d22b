// Stand-in for the NGUI user-interface plug-in: the base of the tweens. A tween runs on the frame
// loop, moving its value from "from" to "to" over duration seconds, turns itself off at the end and
// calls its finished callbacks (what the editor wires to a tween's "On Finished").
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a tween factor from 0 to 1 (forward) or from 1 to 0 (reverse) over duration seconds of
/// game time while enabled, has the tween apply it, and disables itself when the factor reaches
/// the end it runs to.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	/// <summary>
	/// Seconds a whole run takes.
	/// </summary>
	public float duration = 1f;

	/// <summary>
	/// Called, in order, each time a run reaches its end.
	/// </summary>
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float _factor;
	private float _direction = 1f;

	/// <summary>
	/// How far the tween is from its start (0) to its end (1).
	/// </summary>
	public float tweenFactor
	{
		get { return _factor; }
		set { _factor = Mathf.Clamp01(value); }
	}

	private void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		_factor = Mathf.Clamp01(_factor + _direction * step);
		bool finished = _direction > 0f ? _factor >= 1f : _factor <= 0f;
		Sample(_factor, finished);
		if (finished)
		{
			Finish();
		}
	}

	/// <summary>
	/// Runs the tween towards its end from where it is.
	/// </summary>
	public void PlayForward()
	{
		Play(1f);
	}

	/// <summary>
	/// Runs the tween back towards its start from where it is.
	/// </summary>
	public void PlayReverse()
	{
		Play(-1f);
	}

	/// <summary>
	/// Puts the tween at the point its current direction starts from, and applies it.
	/// </summary>
	public void ResetToBeginning()
	{
		_factor = _direction > 0f ? 0f : 1f;
		Sample(_factor, false);
	}

	/// <summary>
	/// Applies the value at the given factor.
	/// </summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	/// <summary>
	/// Sets the tweened value for the given factor.
	/// </summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// Gets (or adds) the tween of type T on the object and starts it forward from the beginning
	/// over the given duration; the caller sets from and to.
	/// </summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
		{
			tween = go.AddComponent<T>();
		}
		tween.duration = duration;
		tween._factor = 0f;
		tween._direction = 1f;
		tween.enabled = true;
		return tween;
	}

	/// <summary>
	/// Ends a tween begun with no duration at once, on its end value.
	/// </summary>
	protected void FinishIfInstant()
	{
		if (duration <= 0f)
		{
			Sample(1f, true);
			Finish();
		}
	}

	private void Finish()
	{
		enabled = false;
		foreach (EventDelegate callback in onFinished.ToArray())
		{
			callback.Execute();
		}
	}

	private void Play(float direction)
	{
		_direction = direction;
		enabled = true;
	}
}
