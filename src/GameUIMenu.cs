/*
 * Runs the in-game menu: ShowDialog slides it in over a darkened screen, caches the game and audio
 * controllers, fills the sidebar buttons and opens the mission-goal panel. Each sidebar button is
 * bound to one content panel and calls back into OnMenuButtonClicked, which keeps exactly one
 * panel visible and highlights the matching button. ShowDialog must run before the action and
 * volume handlers, since they use the controllers it caches. Escape or HideDialog saves audio
 * settings, lifts the darkening and deactivates the menu once the reverse slide ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

///<Summary>
/// GameUIMenu is the ingame UI menu navigated with ESC key
/// </Summary>
public class GameUIMenu : MonoBehaviour
{
	/// <summary>
	/// Played forward to slide the menu in and reversed before the menu is deactivated.
	/// </summary>
	public TweenPosition TweenVisible;
    /// <summary>
    /// LoadMenu fills up to four slots, so this needs at least four entries outside the map room;
    /// any extra are hidden.
    /// </summary>
    public GameUIMenuButton[] MenuButtons;
    public UITexture TextureBG;
	public GameObject ParentGoal;
	public UILabel LblGoalTitle, LblGoalDescription;
	public GameObject ParentOptions;
    public UISlider SliderSFx, SliderMusic;
	public GameObject ParentQuitCampaignGame, ParentQuitSkirmishGame, ParentQuitTutorial, ParentQuitMultiplayer;
	public GameObject ParentHelp;
    /// <summary>
    /// Panel currently shown, so the next selection can hide it; null until the first selection.
    /// </summary>
    GameObject _prevView;
    /// <summary>
    /// Cached in ShowDialog, so the mission actions and LoadMenu depend on ShowDialog having run
    /// first.
    /// </summary>
    GameController _gc;
    AudioController _audio;

    void OnDestroy()
    {
        if(TextureBG != null)
        {
            TextureBG.ResourceWrapperUnload();
        }
    }

    public void ShowDialog()
    {
        AudioController.Play(SoundHookID.UI_MenuSlideIn);
        this.gameObject.SetActive(true);
        GameUIManager.Instance.DarkeningAllUI.ShowDarkening();
        // Must be set before LoadMenu, which reads the current mission from it.
        _gc = GameController.Instance;
        TweenVisible.PlayForward();
        LoadMenu();
        // Cached before the sliders are set, because the volume handlers write through it.
        _audio = AudioController.Instance;
        SliderSFx.value = _audio.SFxVolume;
        SliderMusic.value = _audio.MusicVolume;
		LblGoalTitle.text = Mission.GetMissionTitle(_gc.CurrentMission.MissionID);
		LblGoalDescription.text = Mission.GetMissionGoal(_gc.CurrentMission.MissionID);
		// Slot 0 is always the mission-objective button, so the menu opens on the goal panel.
		OnMenuButtonClicked(ParentGoal, MenuButtons[0]);
    }

    void Update()
    {
        // Escape is ignored while help is showing, so that key doesn't close the menu underneath
        // it.
        if(!HelpController.IsVisible && Input.GetKeyDown(KeyCode.Escape))
        {
            HideDialog();
        }
    }

    public void HideDialog()
    {
        StartCoroutine(CoroutineHideDialog());
    }

    public void RestartMission()
    {
        _gc.RestartLevel();
    }

    public void GoToMap()
    {
        _gc.ReturnToMap();
    }

    public void GoToMainMenu()
    {
        _gc.ReturnToMainMenu();
    }

	public void SkipTutorial()
	{
		_gc.TutorialCompleted();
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
        LevelLoader.Instance.LoadHelpGuide();
    }

    void LoadMenu()
    {
        int arrayIDUsed = 0;
		MenuButtons[arrayIDUsed++].LoadButton(Localization.Get("UI_GameMenu_Button_MissionObjective"), ParentGoal, OnMenuButtonClicked);
		// In the map room no quit button is added, so only goal, options and help use slots 0 to
		// 2.
		if (Application.loadedLevelName == "MapRoom")
        {
        }
        else if(PersistentGameObject.Instance.GetComponent<CampaignData>() != null)
		{
			if (_gc.CurrentMission.MissionID == Mission.TypeID.Campaign1)
			{
				MenuButtons [arrayIDUsed++].LoadButton (Localization.Get ("UI_GameMenu_Button_EndTutorial"), ParentQuitTutorial, OnMenuButtonClicked);
			}
			else
			{
				MenuButtons[arrayIDUsed++].LoadButton(Localization.Get("UI_GameMenu_Button_QuitMission"), ParentQuitCampaignGame, OnMenuButtonClicked);
			}
        }
        else if(NetworkController.IsConnected)
        {
            MenuButtons[arrayIDUsed++].LoadButton(Localization.Get("UI_GameMenu_Button_QuitMission"), ParentQuitMultiplayer, OnMenuButtonClicked);
        }
        else
        {
            MenuButtons[arrayIDUsed++].LoadButton(Localization.Get("UI_GameMenu_Button_QuitMission"), ParentQuitSkirmishGame, OnMenuButtonClicked);
        }
		MenuButtons[arrayIDUsed++].LoadButton(Localization.Get("UI_GameMenu_Button_Options"), ParentOptions, OnMenuButtonClicked);
		MenuButtons[arrayIDUsed++].LoadButton(Localization.Get("UI_GameMenu_Button_Help"), ParentHelp, OnMenuButtonClicked);

        TurnOffButtonFromIndex(arrayIDUsed);
    }

    void TurnOffButtonFromIndex(int index)
    {
        for(int i = index; i < MenuButtons.Length; i++)
        {
            MenuButtons[i].gameObject.SetActive(false);
        }
    }

    void OnMenuButtonClicked(GameObject newParent, GameUIMenuButton button)
    {
        SetButtonSelected(button);
        if(_prevView != null)
        {
            _prevView.SetActive(false);
        }
        newParent.SetActive(true);
        _prevView = newParent;
    }

    void SetButtonSelected(GameUIMenuButton buttonToSelect)
    {
        for(int i = 0; i < MenuButtons.Length; i++)
        {
            MenuButtons[i].SetButtonActive(buttonToSelect == MenuButtons[i]);
        }
    }

    IEnumerator CoroutineHideDialog()
    {
        AudioController.Play(SoundHookID.UI_MenuSlideOut);
        AudioController.Save(); // Save out audio options before ending
        GameUIManager.Instance.DarkeningAllUI.HideDarkening();
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
        this.gameObject.SetActive(false);
    }
}
