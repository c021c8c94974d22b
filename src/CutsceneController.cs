using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the story video for the active mission, then hands back to the campaign or the credits
/// menu and restores screen sleep once the player touches the screen.
/// </summary>
public class CutsceneController : MonoBehaviour 
{
	const float kCutsceneAspectRatio = 16.0f/9.0f;

	public Animator CutsceneAnimator;
	public CampaignAudioLog CutsceneAudio;
	public TweenAlpha TweenTapSkip;

	private bool _showingSkip;
	
	void Start()
	{
		// Begin playback for the appropriate cutscene
		StartCoroutine(CoroutinePlayFMVCutscene());
	}

    /// <summary>
    /// First tap only shows the skip hint for two seconds; a second tap inside that window exits.
    /// </summary>
    public void OnCutsceneTapped()
    {
        // Always handle skiping
        if(_showingSkip)
        {
            OnExitCutscene();
        }
        else
        {
            // Activate Skip Text and Wait for a few seconds
            _showingSkip = true;
            StartCoroutine(CoroutineShowSkipAndWait());
        }
    }

	public static bool NeedsCutsceneAfterMissionCompletion( Mission.TypeID missionID )
	{
		return !string.IsNullOrEmpty(GetVideoNameForCutscene(missionID));
	}

    /// <summary>
    /// Also reached from the end of the video and from a failed prefab load, so it stops every
    /// coroutine before loading the next scene.
    /// </summary>
    public void OnExitCutscene()
    {
        // Stop and load the correct scene
        CutsceneAudio.Stop();
        StopAllCoroutines();

		// Campaign0 is the intro, so it continues into the campaign; the victory videos end on the
		// credits menu.
		if( PersistentGameObject.Instance.ActiveMission == Mission.TypeID.Campaign0 )
        {
			LevelLoader.Instance.LoadCampaign();
        }
        else
        {
            MainMenuController.StartingMenu = MainMenuController.TitleScreenMenu.Credits;
            LevelLoader.Instance.LoadMainMenu();
        }

        // Runs on the persistent object because this one is torn down by the scene load, which
        // would stop its coroutines.
        PersistentGameObject.Instance.StartCoroutine(CoroutineWaitForInputAndReturnScreenSleepSettings());
    }

    // Helper Functions
    IEnumerator CoroutineShowSkipAndWait()
    {
        TweenTapSkip.PlayForward();

        yield return new WaitForSeconds(2f);

        TweenTapSkip.PlayReverse();
        _showingSkip = false;
    }
    
	IEnumerator CoroutineWaitForLoadAndPlayCutscene()
	{
		// Hide the transition layer
		TransitionController.Instance.HideTransition(0.1f);
		
		yield return new WaitForSeconds(0.75f);
		
		// Instantiate Cutscene and Destroy Scene
		Mission.TypeID cutsceneMission = PersistentGameObject.Instance.ActiveMission;
		// The prefab name comes from the video name, so a mission with no video loads
		// "Prefabs/Cutscenes/" alone.
		GameObject cutscenePrefab = Instantiate(Resources.Load<GameObject>("Prefabs/Cutscenes/" + GetVideoNameForCutscene(cutsceneMission))) as GameObject;
		CutsceneAnimator = cutscenePrefab.GetComponent<Animator>();

        // With no Animator on the prefab there is nothing to play, so leave at once rather than
        // wait on audio.
        if (CutsceneAnimator == null)
        {
            OnExitCutscene();
            yield break;
        }

		yield return new WaitForSeconds(0.5f);

		// Setup Cutscene Audio
		CutsceneAudio.LoadCutsceneAudio(cutsceneMission);
		
		// Begin Cutscene
		CutsceneAudio.Play();
		CutsceneAnimator.enabled = true;
		
		// Resize cameras (cutscene may be 16:9, camera might be a different ratio)
		SetupCutsceneLetterboxing(CutsceneAnimator.gameObject);
		
		// Wait for audio to finish before closing and reopening
		while (CutsceneAudio.IsPlaying)
		{
			yield return null;
		}
	}
	
    IEnumerator CoroutinePlayFMVCutscene()
    {
		Mission.TypeID currentMission = PersistentGameObject.Instance.ActiveMission;
        string vidName = GetVideoNameForCutscene(currentMission);
       
        DebugBehaviour.Log("Playing Video: " + vidName);
		// Keeps the screen awake during the video; restored to -2 after the player next touches
		// the screen.
		NetworkController.ScreenTimeout = SleepTimeout.NeverSleep;
        // Handheld.PlayFullScreenMovie blocks until the movie ends or is cancelled by input, so
        // the one-second wait below starts after playback.
        Handheld.PlayFullScreenMovie(vidName, Color.black, FullScreenMovieControlMode.CancelOnInput);
		
		yield return new WaitForSeconds(1.0f);
		
        OnExitCutscene();
    }
	
	private void SetupCutsceneLetterboxing( GameObject cutsceneParent )
	{
        // Fit the Camera within the Screen (we assume that the cutscene camera is the correct ratio)
        var deviceRatio = (float)Screen.width / (float)Screen.height;
        Rect cameraRect = new Rect(0f, 0f, 1f, 1f);
        // Narrower than 16:9 bars top and bottom. At 4:3 (1.333): 1 - 1.333/1.778 = 0.25, so y =
        // 0.125 and height = 0.75.
        if (deviceRatio < kCutsceneAspectRatio)
        {
            float cameraPercentageOfScreen = 1f - deviceRatio / kCutsceneAspectRatio;
            cameraRect.y = cameraPercentageOfScreen / 2f;
            cameraRect.height = 1f - cameraPercentageOfScreen;
        }
        else  // Device is wider so we crop the side
        {
            // At 2:1: 1 - 1.778/2 = 0.111, so x = 0.056 and width = 0.889; exactly 16:9 gives the
            // full rect.
            float cameraPercentageOfScreen = 1f - kCutsceneAspectRatio / deviceRatio;
            cameraRect.x = cameraPercentageOfScreen / 2f;
            cameraRect.width = 1f - cameraPercentageOfScreen;
        }


		// Resize Cameras and Renderers to Fit Aspect Ratio
		Camera[] allCameras = cutsceneParent.GetComponentsInChildren<Camera>(true);
		foreach(Camera cam in allCameras)
		{
            cam.rect = cameraRect;
		}
	}
	
    IEnumerator CoroutineWaitForInputAndReturnScreenSleepSettings()
    {
        float timeStart = Time.realtimeSinceStartup;
        while (true)
        {
            // Gives up after 300 real seconds so sleep is restored even with no touch; real time
            // ignores timeScale.
            if (Input.touchCount > 0 || Time.realtimeSinceStartup - timeStart > 300f)
                break;

            yield return null;
        }

        // Wait for cleanup
        yield return new WaitForSeconds(0.1f);

        // Reset sleep
		NetworkController.ScreenTimeout = SleepTimeout.SystemSetting;
    }

    /// <summary>
    /// Missions without a video return an empty string, which NeedsCutsceneAfterMissionCompletion
    /// reads as no cutscene.
    /// </summary>
    private static string GetVideoNameForCutscene(Mission.TypeID missionID)
    {
        switch (missionID)
        {
            case Mission.TypeID.Campaign0:
                return "Intro.mp4";

            case Mission.TypeID.Campaign12A:
                return "VictoryA.mp4";

            case Mission.TypeID.Campaign12B:
                return "VictoryB.mp4";

            default:
                return string.Empty;
        }
    }
}
