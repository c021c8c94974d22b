/*
 * Plays the UI button sound when an audio controller exists, then passes itself to Clicked
 * listeners.
 */
using UnityEngine;

public class HelpTopicButton : MonoBehaviour
{
    public string PageID;
    public UILabel LblTopicName;
	
	/// <summary>
	/// Starts as an empty handler so OnClick can invoke it without a null check.
	/// </summary>
	public System.Action<HelpTopicButton> Clicked = (a) => { };
	
	void OnDestroy()
	{
		Clicked = null;
	}
	
	public void OnClick()
	{
		if(AudioController.Instance != null) {
			AudioController.Play(SoundHookID.UI_Button);
		}
		Clicked(this);
	}
}
