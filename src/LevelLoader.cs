/*
 * Runs scene changes as coroutines on one persistent instance. Each public Load method ignores the
 * call while a transition is running, stops music and starts one of two sequences. The first shows
 * a loading-texture transition, shuts down the current scene, loads the new one, frees sounds and
 * unused assets, and can then hide the transition. The second fades to black and only loads the
 * scene. Both sequences reset the time scale and share CoroutineLoadScene, which sets a network
 * timeout of 60 and clears the debug-game flag before the async load.
 */
using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour 
{
	private bool _isLoadingLevel = false;

	private static LevelLoader _instance = null;
	public static LevelLoader Instance
	{
		get
		{
			if (_instance == null)
			{
				// The lookup is lazy: it finds the object tagged "PersistentGO" and also marks
				// that object to survive scene loads.
				GameObject go = GameObject.FindGameObjectWithTag("PersistentGO");
				if (go != null)
				{
					_instance = go.GetComponent<LevelLoader>();
					DontDestroyOnLoad(go);
				}
			}
			return _instance;
		}
	}

	private void Awake()
	{
		// A duplicate removes only this component, not its game object.
		if (_instance != null && _instance != this)
		{
			Destroy(this);
			return;
		}

		_instance = this;
		// A low background loading priority lets async loads take less time per frame from the
		// running scene.
		Application.backgroundLoadingPriority = ThreadPriority.Low;
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void LoadMap(string sceneName)
	{
		// The flag stays set for the whole coroutine, so repeated requests during a transition are
		// dropped.
		if (_isLoadingLevel) { return; }

		AudioController.StopMusic();
		StartCoroutine(CoroutineTransitionToScene(sceneName, true, false));
	}

	public void LoadCutscene()
	{
		if (_isLoadingLevel) { return; }

		AudioController.StopMusic();
		StartCoroutine(CoroutineTransitionToSceneBlack("Cutscene", true));
	}
	
	public void LoadMainMenu()
	{
		if (_isLoadingLevel) { return; }

		AudioController.StopMusic();
		StartCoroutine(CoroutineTransitionToScene("TitleScreen", false, true));
	}

	public void LoadCampaignAfterTutorial()
	{
		if (_isLoadingLevel) { return; }

		AudioController.StopMusic();
		StartCoroutine(CoroutineTransitionToSceneBlack("MapRoom", false));
	}

	public void LoadCampaign()
	{
		if (_isLoadingLevel) { return; }

		AudioController.StopMusic();
		StartCoroutine(CoroutineTransitionToScene("MapRoom", false, true));
	}

	public void LoadHelpGuide()
	{
		// Loaded additively, so the current scene stays. This method does not check the loading
		// flag.
		Application.LoadLevelAdditiveAsync("Help");
	}

	private IEnumerator CoroutineTransitionToScene(string levelToLoad, bool extraLoading, bool hideTransition)
	{
		_isLoadingLevel = true;

		// WaitForSeconds uses scaled time, so a paused game (time scale 0) would stall this
		// coroutine without this reset.
		Time.timeScale = 1f;

		TransitionController transitions = TransitionController.Instance;
		transitions.ShowTransition(TransitionController.TransitionType.LoadingTexture, 0.5f);
		if (!transitions.Done) { yield return null; }

		// Scene cleanup
		ShutdownScene();
		yield return new WaitForSeconds(0.5f);


		yield return StartCoroutine(CoroutineLoadScene(levelToLoad, extraLoading));

		yield return new WaitForSeconds(0.25f);

		// Clearing sounds calls lots of GC.
		AudioController.ClearSounds();
		UIDrawCall.ReleaseInactive();
		yield return null;
		// Yielding the AsyncOperation waits until the unload has finished.
		yield return Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.25f);

		if (hideTransition)
		{
			transitions.HideTransition(0.5f);
			if (!transitions.Done) { yield return null; }
		}

		// The flag is cleared only after the optional hide, so new loads stay blocked until the
		// transition is gone.
		_isLoadingLevel = false; 
		yield return null;
	}

	private IEnumerator CoroutineTransitionToSceneBlack(string levelToLoad, bool showTransition)
	{
		_isLoadingLevel = true;
		Time.timeScale = 1f;

		// Fade Out
		if (showTransition)
		{
			TransitionController transitions = TransitionController.Instance;
			transitions.ShowTransition(TransitionController.TransitionType.Black, 0.5f);
			if (!transitions.Done) { yield return null; }
		}

		// Give the transitions time to fade out
		yield return new WaitForSeconds(0.5f);

		yield return StartCoroutine(CoroutineLoadScene(levelToLoad, false));	

		_isLoadingLevel = false; 
	}

	private IEnumerator CoroutineLoadScene(string sceneName, bool extraLoading)
	{
		NetworkController.SetTimeout(60);

		//Wait for a frame to finish before we actually attempt to load
		yield return null;

		// Any scene reached through LevelLoader is marked as not a debug game.
		PersistentGameObject.Instance.IsDebugGame = false;

		yield return Application.LoadLevelAsync (sceneName);
	}

	private void ShutdownScene()
	{
		UnitManager.ShutdownScene();
		AudioController.StopMusic();
	}
}
