/*
 * Runs the title screen: one panel is shown at a time, each Show method first switching every
 * panel off through DisableAllMenus, and the Escape key walks back through the panels. Campaign
 * buttons create, overwrite, resume or delete the single save slot kept on the persistent object,
 * then hand off to the level loader. Skirmish flows go from the lobby browser to the lobby by
 * subscribing to their exit events, and come back by setting the static StartingMenu and
 * rebuilding the menu. Expansion dialogs are subscribed for purchase callbacks, which refresh the
 * campaign menu and store highlights.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MainMenuController : MonoBehaviour
{    
    /// <summary>
    /// The one save-slot name used by every campaign slot check, save, load and delete in this
    /// class, so only one campaign is kept at a time.
    /// </summary>
    public const string kCampaignSlotName = "Slot1";
    
    public MenuUIIntroScreen IntroMenu;
    
        
    public UIPanel PanelMainMenu;
    public UIButton ButtonResumeCampaign;
    public UIButton ButtonResumeCampaignSecondary;
    public UIButton ButtonExitGame;
    
    public UIPanel PanelMultiplayerMenu;
    public UIPanel PanelLANLobby;
    public UIPanel PanelOnlineLobby;
    
    public UIPanel PanelCredits;
    
    public UIPanel PanelCampaignMenu;
    public UIPanel PanelNewCampaignMenu;
    public UIPanel PanelReplayMission;
    
    public UIPanel PanelStore;
    
    public UIPanel PanelOptionsMenu;
    
    public UIPanel PanelPatchNotes;
    
    public WaitingDialogController MessageDialog;
    
    public UIPanel PanelLobby;
    public NetworkLobbyMasterController LobbyMasterController;
    public NetworkLobbyBrowserMasterController BrowserMasterController;
    
    public MenuDialogExpansion DialogExpansion;
    
    public UIGrid GridMainMenu;
    
    public enum TitleScreenMenu
    {
        Intro,
        Main,
        Multiplayer, 
        LANLobby,
        Campaign,
        Credits,
        Options,
        ReplayMission,
        Store,
        UthukMission,
        OnlineLobby
    }
    
    public enum CampaignMode
    {
        WithTutorial,
        WithoutTutorial
    }
        
    /// <summary>
    /// Static, so it keeps its value across scene loads. LoadMainMenu reads it to pick a panel and
    /// skip the intro, then sets it back to Intro so the next load plays the intro again.
    /// </summary>
    public static TitleScreenMenu StartingMenu = TitleScreenMenu.Intro;
    
    /// <summary>
    /// Remembers which Start method asked for the overwrite warning, so ConfirmCampaignOverwrite
    /// can resume the same start mode after the player confirms.
    /// </summary>
    private CampaignMode _curCampaignStartMode = CampaignMode.WithTutorial;
    
    /// <summary>
    /// Counts SecretUnlockTap calls. It is never reset, and only the fifth tap matches, so the
    /// unlock fires once per instance of this controller.
    /// </summary>
    private int _unlockSecrets = 0;
    
    public MenuCampaignWarningDialog CampaignWarning;
    
    
    void Start()
    {
        LoadMainMenu();   
    }
    
    void Update()
    {
        // On android, the back button gets mapped to ESC
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // GetKeyDown is true only in the frame the key goes down, so holding Escape steps back
            // one panel per press, not one per frame.
            BackMenu();
        }
    }
    
    
    /* Clear the background and show the appropriate menu: */
    public void LoadMainMenu()
    {
        DisableAllMenus();
        
        // Clear out any custom mission we want to play
        PersistentGameObject.Instance.CustomMissionXML = null ;
        
        // A CampaignData component left on the persistent object means the player came back from a
        // campaign. Removing it makes the next Start or Resume get a fresh component through
        // AddMissingComponent.
        CampaignData campaignData = PersistentGameObject.Instance.GetComponent<CampaignData>();        
        if(campaignData != null)
        {
            // When going back to the main menu from a campaign:
            if(campaignData.IsCampaignCompleted)
               CampaignData.DeleteCampaignSlot(kCampaignSlotName);
            
            GameObject.Destroy(campaignData);
        }
                
        // Runs on every menu load, including reloads after a lobby, and reaches inactive buttons
        // too, so panels that are not yet shown are covered.
        DisableButtonHover();
        
        // If we're in a tutorialscenario, the starting menu may be a special menu
        // outside of going to the intro/main panels. In order to do this, skip the 
        // intro and show the appropriate panels
        if(StartingMenu != TitleScreenMenu.Intro)
        {
            
            IntroMenu.SkipIntro();
            
            // Only some values have a case. Campaign, Options and Store fall to the default and
            // show the main panel. Intro cannot reach this switch because of the check above.
            switch(StartingMenu)
            {
                case TitleScreenMenu.Multiplayer:
                    ShowSkirmishPanel();
                    break;
                case TitleScreenMenu.Main:
                    ShowMainPanel();
                    break;
                case TitleScreenMenu.ReplayMission:
                    ShowReplayMission();
                    break;
                case TitleScreenMenu.UthukMission:
                    ShowUthukMissions();
                    break;
                case TitleScreenMenu.Credits:
                    ShowCredits();
                    break;
                case TitleScreenMenu.OnlineLobby:
                    ShowOnlineMultiplayerGames();
                    break;
                case TitleScreenMenu.LANLobby:
                    ShowMultiplayerGames();
                    break;
                default:
                    ShowMainPanel();
                    break;
            }
            
            // The reset is required: without it, every later return to the title screen would skip
            // the intro and reopen this same panel.
            StartingMenu = TitleScreenMenu.Intro;
        }
        else
        {
            // With no special target, only the intro object is switched on. The main panel is
            // opened later by the intro, for example through ShowMainPanelFirstTime.
            IntroMenu.gameObject.SetActive(true);
        }
        
    }
    
    
    public void ShowMainPanel()
    {
        DisableAllMenus();
        AudioController.Play(SoundHookID.UI_MainMenu_Button);
        
        ShowMenuPanelItems();
        
        // The resume button follows whether the save slot exists right now, so a slot deleted in
        // LoadMainMenu for a completed campaign leaves it disabled.
        bool campaignExists = CampaignData.DoesCampaignSlotExist(kCampaignSlotName);
        
        ButtonResumeCampaign.isEnabled = campaignExists;
    }
    
    private void ShowMenuPanelItems()
    {
        PanelMainMenu.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Unlike ShowMainPanel, this neither switches other panels off nor plays the button sound. It
    /// also sets the secondary resume button, and it can open the patch notes highlight when there
    /// are new updates.
    /// </summary>
    public void ShowMainPanelFirstTime()
    {
        ShowMenuPanelItems();
        
        bool campaignExists = CampaignData.DoesCampaignSlotExist(kCampaignSlotName);
        
        ButtonResumeCampaign.isEnabled = campaignExists;
        ButtonResumeCampaignSecondary.isEnabled = campaignExists;
        
        // The patch notes panel is turned on even when there is nothing new. Only the highlight
        // inside it depends on HasNewUpdates.
        if(PanelPatchNotes != null)
        {
            PanelPatchNotes.gameObject.SetActive(true);
            var patchHighlight = PanelPatchNotes.GetComponent<MenuUINewAdditions>();
            if(patchHighlight != null && patchHighlight.HasNewUpdates())
            {
                patchHighlight.Show();   
            }
        }
    }
    
    public void OnExitGame()
    {
        Application.Quit();
    }
    
    
    public void OnNewCampaign()
    {
        AudioController.Play(SoundHookID.UI_MainMenu_Button);
        
        // A first-time player is marked as having played and goes straight into the tutorial.
        // Passing true skips the overwrite check, so no warning dialog appears on this path.
        if(!CampaignData.WasCampaignPlayedBefore())
        {
            CampaignData.SetCampaignPlayed(true);
            
            // start directly with the tutorial
            StartCampaignWithTutorial(true);
        }
        else
        {
            // Show the dialog allowing the player to select if they want the tutorial
            DisableAllMenus();
        
            // Returning players get the tutorial choice panel. Its buttons lead to the two Start
            // methods, which do check for an existing slot.
            PanelNewCampaignMenu.gameObject.SetActive(true);
        }
    }
    
    public void ShowCampaignWarningDialog()
    {
        CampaignWarning.Show();
    }
    
    
    public void ShowCampaignMenu()
    { 
        DisableAllMenus();
        
        PanelCampaignMenu.gameObject.SetActive(true);
        
        bool campaignExists = CampaignData.DoesCampaignSlotExist(kCampaignSlotName);
        ButtonResumeCampaignSecondary.isEnabled = campaignExists;
    }

    /// <summary>
    /// Called from the warning dialog after the player accepts losing the existing save. It replays
    /// the start mode stored by the Start call that stopped at the warning, now with the overwrite
    /// already confirmed.
    /// </summary>
    public void ConfirmCampaignOverwrite()
    {
        CampaignWarning.Hide();
        switch(_curCampaignStartMode)
        {
            case CampaignMode.WithoutTutorial:
                StartCampaignWithoutTutorial(true);
                break;
            case CampaignMode.WithTutorial:
                StartCampaignWithTutorial(true);
                break;
        }
    }

    
    
    /// <summary>
    /// The mode is stored before the slot check, so the warning path knows which start to resume.
    /// If a slot exists and nothing is confirmed, the method returns after opening the warning, and
    /// nothing is reset or saved.
    /// </summary>
    public void StartCampaignWithTutorial(bool confirmedOverwrite = false)
    {
        _curCampaignStartMode = CampaignMode.WithTutorial;
        
        if(!confirmedOverwrite && CampaignData.DoesCampaignSlotExist(kCampaignSlotName))
        {
            ShowCampaignWarningDialog();
            return;
        }
        
        /* Create and Save the Campaign Data: */
        CampaignData campaignData = PersistentGameObject.Instance.gameObject.AddMissingComponent<CampaignData>();
        
        // The component may be an existing one reused by AddMissingComponent, so it is reset
        // before saving, and the new save never carries old progress.
        campaignData.ResetCampaign();
        
        campaignData.Save(kCampaignSlotName);
        
        
        /* Switch to Mission 1: */        
        PersistentGameObject.Instance.ActiveMission = Mission.TypeID.Campaign0;

        /* Play the intro cutscene */
        LevelLoader.Instance.LoadCutscene();
    }
    
    /// <summary>
    /// Builds a campaign save that starts past the tutorial: the Campaign1 rewards are granted and
    /// Campaign1 is recorded as completed with a Success result. The intro cutscene still plays,
    /// with ActiveMission set to Campaign0 as in the tutorial start.
    /// </summary>
    public void StartCampaignWithoutTutorial(bool confirmedOverwrite = false)
    {
        _curCampaignStartMode = CampaignMode.WithoutTutorial;
        
        if(!confirmedOverwrite && CampaignData.DoesCampaignSlotExist(kCampaignSlotName))
        {
            ShowCampaignWarningDialog();
            return;
        }
        
        /* Create and Save the Campaign Data: */
        CampaignData campaignData = PersistentGameObject.Instance.gameObject.AddMissingComponent<CampaignData>();
        
        campaignData.ResetCampaign();
        
        Mission tutorialMission = new Mission(Mission.TypeID.Campaign1);
        // Granting the tutorial's rewards here gives the player what finishing that mission would
        // have given, before the progress is marked and saved.
        tutorialMission.TriggerRewards();
        
        // Set Campaign as having completed the tutorial: 
        campaignData.AddCompletedMission(Mission.TypeID.Campaign1);
        campaignData.CurrentMissionID   = Mission.TypeID.Campaign1;
        campaignData.CurrentMissionResult = Mission.Result.Success;
        
        campaignData.Save(kCampaignSlotName);
                
        
        /* Switch to Mission 1: */        
        PersistentGameObject.Instance.ActiveMission = Mission.TypeID.Campaign0;

        /* Play the intro cutscene */
        LevelLoader.Instance.LoadCutscene();
    }
    
    public void OnResumeCampaign()
    {
        AudioController.Play(SoundHookID.UI_MainMenu_Button);
        
        // A new component is added only if none exists, then it is filled from the slot before the
        // loader switches to the campaign.
        CampaignData campaignData = PersistentGameObject.Instance.gameObject.AddMissingComponent<CampaignData>();
        campaignData.Load(kCampaignSlotName);

        LevelLoader.Instance.LoadCampaign();
    }
    
    public void ShowSkirmishPanel()
    {
        AudioController.Play(SoundHookID.UI_MainMenu_Button);
        DisableAllMenus();
        
        PanelMultiplayerMenu.gameObject.SetActive(true);
    }
        
    public void ShowMultiplayerGames()
    {
        DisableAllMenus();
        
        PanelLANLobby.gameObject.SetActive(true);
        ShowLobbyBrowser(false);    
    }
    
    public void ShowOnlineMultiplayerGames()
    {
        // Online play needs the server build check to have finished and to match this build
        // exactly. For example, a server build of 120 against a local 118 shows the update message
        // with 120 in it.
        if(CheckOnlineVersion.IsVersionReady)
        {
            if(CheckOnlineVersion.BuildNumber == Version.BuildNumber)
            {
                DisableAllMenus();
                
                PanelOnlineLobby.gameObject.SetActive(true);
                ShowLobbyBrowser(true);
            }
            else
            {
                MessageDialog.Show(string.Format("Please update BattleLore: Command to the latest version to ensure compatibility with network multiplayer ({0}).", CheckOnlineVersion.BuildNumber));
            }
        }
        else
        {
            MessageDialog.Show("Cannot contact the server please check your Internet settings.");   
        }
    }
       
    // Need to show the transition before you set up the pass and play 
    public void StartSkirmishAI()
    {
        // The lobby is shown only after the black transition covers the screen, which is why these
        // buttons go through a coroutine.
        StartCoroutine(CoroutineStartOfflineSkirmishLobby(NetworkLobbyControllerBase.NetworkLobbyType.AI));
    }
    
    public void StartSkirmishPassAndPlay()
    {
        StartCoroutine(CoroutineStartOfflineSkirmishLobby(NetworkLobbyControllerBase.NetworkLobbyType.PassAndPlay));
    }
    
    private IEnumerator CoroutineStartOfflineSkirmishLobby(NetworkLobbyControllerBase.NetworkLobbyType lobbyType)
    {
        // Both public callers pass AI or PassAndPlay, so this branch is taken. Any other type
        // would end the coroutine with nothing shown.
        if(lobbyType == NetworkLobbyControllerBase.NetworkLobbyType.AI || lobbyType == NetworkLobbyControllerBase.NetworkLobbyType.PassAndPlay)
        {
            TransitionController.Instance.ShowTransition(TransitionController.TransitionType.Black, 0.6f);
            
            yield return new WaitForSeconds(0.5f); // 0.1f shorter than the transition for slop
            
            // False marks these as offline lobbies.
            ShowSkirmishLobby(lobbyType, false);
        }
    }
    
    private void ShowLobbyBrowser(bool isOnline)
    {
        // Turn the panel on
        PanelOnlineLobby.gameObject.SetActive(isOnline);
        // Exactly one of the online and LAN browser panels stays on.
        PanelLANLobby.gameObject.SetActive(!isOnline);
        
        // Listen to the lobby browser delegate
        BrowserMasterController.ExitingBrowser -= OnExitingBrowser;
        // Removing the handler before adding it keeps one subscription when the browser is opened
        // repeatedly, because removing a handler that is not attached does nothing.
        BrowserMasterController.ExitingBrowser += OnExitingBrowser;
        
        // Bootstrap the lobby server
        BrowserMasterController.LoadBrowser(isOnline);
    }
    
    /// <summary>
    /// The handler detaches itself first, so it runs once per LoadBrowser. Joining opens the lobby
    /// with the browser's lobby type and online flag. Backing out disconnects the network and
    /// returns to the skirmish panel.
    /// </summary>
    private void OnExitingBrowser(bool isJoiningGame, NetworkLobbyControllerBase.NetworkLobbyType lobbyType, bool isOnline)
    {
        // Stop recieving request after we're exiting browser
        BrowserMasterController.ExitingBrowser -= OnExitingBrowser;
        
        if(isJoiningGame)
        {
            ShowSkirmishLobby(lobbyType, isOnline);
        }
        else
        {
            // Turn off the browser (also reset network state)
            NetworkController.Disconnect();
            ShowSkirmishPanel(); // turn off the panel        
        }        
    }
    
    // Bootstrapped in the LoadBrowser() function
    private void ShowSkirmishLobby(NetworkLobbyControllerBase.NetworkLobbyType lobbyType, bool isOnline)
    {        
        // Turn the lobby panel on    
        DisableAllMenus();
        // The lobby panel is used for every lobby type. The type and the online flag passed to
        // LoadLobby decide its contents.
        PanelLobby.gameObject.SetActive(true);
        
        // Listen for exit event
        LobbyMasterController.ExitingLobby -= OnLobbyReturning;
        // The same detach-then-attach pattern as the browser, so repeated visits to the lobby do
        // not stack handlers.
        LobbyMasterController.ExitingLobby += OnLobbyReturning;
                
        // Start loading the lobby data
        LobbyMasterController.LoadLobby(lobbyType, isOnline);
    }
    
    /// <summary>
    /// When a game was started, nothing happens here and the scene change is left to the game
    /// start. When the player backs out, the target screen is stored in StartingMenu, and
    /// LoadMainMenu reopens that screen without the intro.
    /// </summary>
    private void OnLobbyReturning(bool startedGame, TitleScreenMenu screenToReturnTo)    
    {
        // So the event is set back
        LobbyMasterController.ExitingLobby -= OnLobbyReturning;
        
        // If we returned from the game, reboot the main menu
        // The lobby controller does this because the game may enter the lobby from a custom scenario 
        if(!startedGame)        
        {
            StartingMenu = screenToReturnTo; // Tell the background to skip the intro and enter the appropriate lobby
            LoadMainMenu();
        }
    }
    
    public void ShowReplayMission()
    {
        DisableAllMenus();
        
        AudioController.Play(SoundHookID.UI_MainMenu_Button);
        
        // The replay panel is shared with the Uthuk missions. Initialize picks which mission group
        // it lists, so it is called before each opening.
        var pickMissionMenu = PanelReplayMission.GetComponent<MenuPickMission>();
        if(pickMissionMenu != null)
        {
            pickMissionMenu.Initialize(MenuPickMission.PickMissionGroup.DaqanCampaign);
        }
        
        PanelReplayMission.gameObject.SetActive(true);
    }

    public void ShowMultiplayerPanel ()
    {
        AudioController.Play(SoundHookID.UI_MainMenu_Button);
        DisableAllMenus();
        
        PanelLANLobby.gameObject.SetActive(true);    
    }
    
    
    public void ShowHelp()
    {
        AudioController.Play(SoundHookID.UI_MainMenu_Button);
        LevelLoader.Instance.LoadHelpGuide();
    }
    
    public void ShowOptions()
    {
        AudioController.Play(SoundHookID.UI_MainMenu_Button);
        DisableAllMenus();
        
        PanelOptionsMenu.gameObject.SetActive(true);
    }
    
    public void ShowCredits()
    {
        AudioController.Play(SoundHookID.UI_MainMenu_Button);
        DisableAllMenus();
        PanelCredits.gameObject.SetActive(true);
    }
    
    public void ShowStore()
    {
        AudioController.Play(SoundHookID.UI_MainMenu_Button);
        // To support the opening of arbitrary dialog boxes, all logic about which box to show must be on the individual page
        // we do not know which popup to actually show.
        DisableAllMenus();
        
        MenuStore storeMenu = PanelStore.GetComponent<MenuStore>();
        if(storeMenu != null)
        {
            // The store page decides which popup to open, so only its expansion dialog is wired
            // for purchase callbacks here.
            RegisterExpansionDialog(storeMenu.DialogExpansion);
        }
        
        PanelStore.gameObject.SetActive(true);
    }
    
    public void ShowUthukMissions()
    {
        // While the content is locked, the current panels stay as they are, and only the purchase
        // dialog for the Locust pack opens, when a dialog is assigned.
        if(!IAPController.UnlockedDLC1)
        {
            if(DialogExpansion != null)
            {   
                RegisterExpansionDialog(DialogExpansion);
                DialogExpansion.ShowDialog(MenuStore.StoreItemID.Locust, IAPManager.IAPPackID.Locust);
            }
        }
        else
        {
            DisableAllMenus();
            AudioController.Play(SoundHookID.UI_MainMenu_Button);
            var pickMissionMenu = PanelReplayMission.GetComponent<MenuPickMission>();
            if(pickMissionMenu != null)
            {
                pickMissionMenu.Initialize(MenuPickMission.PickMissionGroup.UthukCampaign);
            }
            
            PanelReplayMission.gameObject.SetActive(true);
        }
    }

    public void SecretUnlockTap()
    {
        _unlockSecrets++;
        // Exact equality means only the fifth tap unlocks. Taps six and later do nothing because
        // the counter keeps growing.
        if(_unlockSecrets == 5)
        {
            AudioController.Play(SoundHookID.Effect_Secret_UnlockAll);
            DebugBehaviour.Log("Unlock All");
            OnDebugUnlockAll();
        }
    }
    
    public void OnDebugResetUnlocks()
    {
        GameUnlocks.DebugResetUnlocks();
    }
    
    public void OnDebugUnlockAll()
    {
        GameUnlocks.DebugUnlockAll();
    }
    
    /// <summary>
    /// The checks run in order, and the first active panel decides the target. Replay and
    /// new-campaign go back to the campaign menu, and the browsers go back to the skirmish panel.
    /// With only the main panel or the lobby active, no branch matches and Escape does nothing.
    /// </summary>
    private void BackMenu()
    {
        if(PanelMultiplayerMenu.gameObject.activeInHierarchy)
        {
            ShowMainPanel();           
        }
        else if(PanelLANLobby.gameObject.activeInHierarchy || PanelOnlineLobby.gameObject.activeInHierarchy)
        {
            ShowSkirmishPanel();
        }
        else if(PanelCredits.gameObject.activeInHierarchy)
        {
            ShowMainPanel();
        }
        else if(PanelCampaignMenu.gameObject.activeInHierarchy)
        {
            ShowMainPanel();
        }
        else if(PanelReplayMission.gameObject.activeInHierarchy)
        {
            ShowCampaignMenu();
        }
        else if(PanelStore.gameObject.activeInHierarchy)
        {
            ShowMainPanel();
        }
        else if(PanelOptionsMenu.gameObject.activeInHierarchy)
        {
            ShowMainPanel();
        }
        else if(PanelNewCampaignMenu.gameObject.activeInHierarchy)
        {
            ShowCampaignMenu();
        }
    }
    
    private void DisableButtonHover()
    {
        UIButton[] buttons = GetComponentsInChildren<UIButton>(true);
        
        for(int i = 0; i < buttons.Length; i++)
        {
            buttons[i].hover = Color.white;
        }
    }
      
    /// <summary>
    /// Each Show method calls this before activating its own panel, so at most one of these panels
    /// stays on. The intro object is not touched here.
    /// </summary>
    private void DisableAllMenus()
    {
        PanelMultiplayerMenu.gameObject.SetActive(false);
        PanelLANLobby.gameObject.SetActive(false);
        PanelOnlineLobby.gameObject.SetActive(false);
        PanelMainMenu.gameObject.SetActive(false);
        PanelCredits.gameObject.SetActive(false);
        PanelCampaignMenu.gameObject.SetActive(false);
        PanelReplayMission.gameObject.SetActive(false);
        PanelOptionsMenu.gameObject.SetActive(false);
        PanelStore.gameObject.SetActive(false);
        PanelPatchNotes.gameObject.SetActive(false);
        PanelNewCampaignMenu.gameObject.SetActive(false);
        
        PanelLobby.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Runs when an expansion dialog reports a purchase. It refreshes the Uthuk missions button,
    /// marks each store glow under this object (inactive ones included) as purchased this session,
    /// and then detaches from that dialog.
    /// </summary>
    private void OnExpansionPurchaseComplete(MenuDialogExpansion dialog, IAPManager.IAPPackID packID)
    {
        // if we've unlocked dlc1, refresh the campaign menu buttons.
        var campaignMenu = PanelCampaignMenu.GetComponent<CampaignMenuController>();
        if(campaignMenu != null)
        {
            campaignMenu.UpdateUthukMissionsButton(true);
        }
        
        // Turn on store pip
        var storeGlow = GetComponentsInChildren<MenuStoreGlow>(true);
        if(storeGlow != null)
        {
            for(int i = 0; i < storeGlow.Length; i++)
            {
                if(storeGlow[i] != null)
                {
                    storeGlow[i].SetPurchasedThisSession();
                }
            }
        }
        
        UnregisterExpansionDialog(dialog);
    }
    
    private void RegisterExpansionDialog(MenuDialogExpansion dialog)
    {
        // Detaching first keeps the handler from being added twice when the same dialog is
        // registered again, for example on repeated store visits.
        UnregisterExpansionDialog(dialog);
          
        if(dialog != null)
        {
            dialog.Purchased += OnExpansionPurchaseComplete;
        }
    }
    
    private void UnregisterExpansionDialog(MenuDialogExpansion dialog)
    {
        if(dialog != null)
        {
            dialog.Purchased -= OnExpansionPurchaseComplete;
        }
    }
    
}
