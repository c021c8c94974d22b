/*
 * A singleton that survives scene loads and carries state between scenes: the random seed, the
 * active mission, optional custom mission XML, a debug-game flag and a clamped loading percentage
 * with a change callback. Its Awake keeps the first instance, picks a random seed when none was
 * set in the inspector, seeds FENVIBEXRandom, initializes achievements and sets the localization
 * language. Static helpers borrow the instance to run coroutines: one unloads assets and collects
 * garbage after a delay, and one snaps a position tween to its end once the tween stops.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml.Linq;

public class PersistentGameObject : MonoBehaviour
{
	public const string kTag = "PersistentGO";

	[SerializeField] private int _seedValue;

	[SerializeField] private Mission.TypeID _activeMission;

	public XElement CustomMissionXML;

	private float _loadingPercent = 0.0f;

	public Action<float> LoadingPercentChanged;

	public int SeedValue
	{
		get
		{
			return _seedValue;
		}
		set
		{
			_seedValue = value;
			// FENVIBEXRandom is reseeded as soon as the value is set.
			FENVIBEXRandom.Seed = _seedValue;
		}
	}
	public Mission.TypeID ActiveMission { get { return _activeMission; } set { _activeMission = value; } }

	public float LoadingPercent 
	{ 
		get { return _loadingPercent; } 
		set 
		{ 
			// Listeners receive the clamped value. For example, setting 1.3 stores and reports 1.
			_loadingPercent = Mathf.Clamp01(value);
			if (LoadingPercentChanged != null)
				LoadingPercentChanged(_loadingPercent);
		} 
	}

	/// <summary>
	/// Starts true, and LevelLoader's scene load sets it to false, so it stays true only for a
	/// scene not reached through LevelLoader.
	/// </summary>
	public bool IsDebugGame = true;

	private static PersistentGameObject _instance = null;
	public static PersistentGameObject Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = GameObject.FindGameObjectWithTag(kTag);
				_instance = (go == null) ? null : go.GetComponent<PersistentGameObject>();
			}

			return _instance;
		}
	}

	private void Awake()
	{
		// Unlike LevelLoader, a duplicate here destroys its whole game object.
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}

		// A seed of 0 is treated as unset and replaced by a random one.
		if(_seedValue == 0)
		{
			_seedValue = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
		}

		AchievementsManager.InitAchievements();
		FENVIBEXRandom.Seed = _seedValue;
		_instance = this;
		DontDestroyOnLoad(gameObject);
		Localization.language = "Strings/English_US";
	}

	private void OnDestroy()
	{
		LoadingPercentChanged = null;

		if (_instance == this)
		{
			_instance = null;
		}
	}

	public static void WaitAndCleanRAM(float dur)
	{
		// With no live instance, nothing runs.
		if (_instance != null)
		{
			_instance.StartCoroutine(_instance.CoroutineWaitCleanRAM(dur));
		}
	}

	private IEnumerator CoroutineWaitCleanRAM(float dur)
	{
		yield return new WaitForSeconds(dur);
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public static void EnsureTweenCompletion(TweenPosition tween)
	{
		if (_instance != null)
		{
			_instance.StartCoroutine(_instance.CoroutineEnsureTweenPosCompletion(tween));
		}
	}

	private IEnumerator CoroutineEnsureTweenPosCompletion(TweenPosition posTween)
	{
		// Waits until the tween disables itself, then forces the exact end position.
		while (posTween.enabled)
		{
			yield return null;
		}
		posTween.gameObject.transform.localPosition = posTween.to;
	}
}
