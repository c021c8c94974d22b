/*
 * A clickable map pin that holds a Mission model. It slides in or out by playing a position tween
 * forward or in reverse, and reports clicks through the Selected callback.
 */
using UnityEngine;
using System;

public class CampaignMapPin : MonoBehaviour
{
	public TweenPosition TweenVisible;

	/// <summary>
	/// Starts as an empty lambda so OnClick can invoke it without a null check; OnDestroy drops all
	/// subscribers.
	/// </summary>
	public Action<CampaignMapPin> Selected = (CampaignMapPin) => {};

	private Mission _model;
	public Mission Model { get { return _model;} }

	void OnDestroy()
	{
		Selected = null;
	}

	public void LoadModel(Mission toLoad)
	{
		_model = toLoad;
	}

	public void Show()
	{
		TweenVisible.PlayForward();
	}

	public void ShowImmediate()
	{
		// Jumps straight to the tween's end position without animating.
		TweenVisible.gameObject.transform.localPosition = TweenVisible.to;
	}

	public void Hide()
	{
		TweenVisible.PlayReverse();
	}

	private void OnClick()
	{
		Selected.Invoke(this);
	}
}
