using System;
using UnityEngine;

/// <summary>
/// Overlay at the start of a mission: shows the location's name and, while global interaction is
/// on, catches a tap anywhere on the screen and raises UserTapped.
/// </summary>
public class GameUIStartArea : MonoBehaviour
{
	public UILabel LblLocationName;
	public TweenAlpha TweenLocationName;

	/// <summary>
	/// Full-screen collider on this object that receives the taps.
	/// </summary>
	public Collider ColliderGlobalInput;

	public event Action UserTapped = delegate { };

	public void SetGlobalInteraction(bool isEnabled)
	{
		ColliderGlobalInput.enabled = isEnabled;
	}

	public void ShowLocationName(string locationName)
	{
		LblLocationName.text = locationName;
		FENVIBEXTools.ResetPlayForward(TweenLocationName);
	}

	/// <summary>
	/// Called by NGUI when the collider is tapped.
	/// </summary>
	public void OnClick()
	{
		UserTapped();
	}
}
