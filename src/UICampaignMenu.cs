/*
 * Pause menu for the campaign. ShowMenu labels the first three buttons, hides the rest, tweens the
 * menu and the darkening in, selects the leave-campaign view and copies the current volumes into
 * the sliders. The buttons call back into OnMenuButtonClicked, which keeps one view active by
 * tracking the previous one. HideMenu ignores repeat calls through _isHiding and deactivates the
 * object only after the slide-out tween finishes.
 */
using UnityEngine;
using System.Collections;

public class UICampaignMenu : MonoBehaviour
{
	public TweenPosition TweenVisible = null;
	public TweenAlpha TweenDarkening = null;

	public GameObject ParentEndCampaignView = null;
	public GameObject ParentOptionsView = null;
	public GameObject ParentHelpView = null;

	public GameUIMenuButton[] MenuButtons = null;

	public UISlider SliderSFx = null;
	public UISlider SliderMusic = null;

	private bool _isHiding = false;
	private GameObject _prevView = null;
	/// <summary>
	/// Cached in ShowMenu and used by the volume handlers, so those handlers depend on ShowMenu
	/// having run first.
	/// </summary>
	private AudioController _audio;

	public void ShowMenu()
	{
		AudioController.Play(SoundHookID.UI_MenuSlideIn);

		_isHiding = false;

		// Needs at least three MenuButtons, and the order of the buttons decides which view each
		// one opens.
		int buttonIndex = 0;
		MenuButtons[buttonIndex++].LoadButton(Localization.Get("UI_CampaignMenu_ButtonLeave"), 
		                                      ParentEndCampaignView,
		                                      OnMenuButtonClicked);
		MenuButtons[buttonIndex++].LoadButton(Localization.Get("UI_GameMenu_Button_Options"), 
		                                      ParentOptionsView,
		                                      OnMenuButtonClicked);
		
		MenuButtons[buttonIndex++].LoadButton(Localization.Get("UI_GameMenu_Button_Help"), 
		                                      ParentHelpView,
		                                      OnMenuButtonClicked);

		for(int i = buttonIndex; i < MenuButtons.Length; i++)
		{
			MenuButtons[i].gameObject.SetActive(false);
		}

		NGUITools.SetActive(this.gameObject, true);

		TweenDarkening.PlayForward();
		TweenVisible.PlayForward();

		// Opens the leave view by default each time the menu is shown, which also plays the button
		// sound.
		OnMenuButtonClicked(ParentEndCampaignView, MenuButtons[0]);

		// Sliders
		_audio = AudioController.Instance;

		SliderSFx.value = _audio.SFxVolume;
		SliderMusic.value = _audio.MusicVolume;
	}

	public void OnResume()
	{
		AudioController.Play(SoundHookID.UI_Button);
		HideMenu();
	}

	public void OnLeaveCampaign()
	{
		AudioController.Play(SoundHookID.UI_Button);
		AudioController.StopAmbient();
		LevelLoader.Instance.LoadMainMenu();
	}
	
	public void HideMenu()
	{
		// Ignores repeated hides while the slide-out is running, so the sound and the coroutine
		// start only once.
		if(_isHiding)
		{
			return;
		}

		AudioController.Play(SoundHookID.UI_MenuSlideOut); 

		_isHiding = true;
		StartCoroutine(CoroutineHideDialog());
	}

	public void SFxVolumeChanged()
	{
		_audio.SFxVolume = SliderSFx.value;
	}

	public void MusicVolumeChanged()
	{
		_audio.MusicVolume = SliderMusic.value;
	}
	
	public void ShowHelpGuide()
	{
		AudioController.Play(SoundHookID.UI_Button);
		LevelLoader.Instance.LoadHelpGuide();
	}
	
	private void OnMenuButtonClicked(GameObject newParent, GameUIMenuButton button)
	{
		AudioController.Play(SoundHookID.UI_Button);

		SetButtonSelected(button);

		// Null on the first show; after that it holds the view to switch off, so only one view
		// stays visible.
		if(_prevView != null)
		{
			_prevView.SetActive(false);
		}
		
		newParent.SetActive(true);
		_prevView = newParent;
	}
	
	private void SetButtonSelected(GameUIMenuButton buttonToSelect)
	{
		for(int i = 0; i < MenuButtons.Length; i++)
		{
			// Sets every button, which also turns off the button that was selected before.
			MenuButtons[i].SetButtonActive(buttonToSelect == MenuButtons[i]);
		}
	}	
	
	private IEnumerator CoroutineHideDialog()
	{
		TweenDarkening.PlayReverse();
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
		
		_isHiding = false;
		NGUITools.SetActive(this.gameObject, false);
	}
}
