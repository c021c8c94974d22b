/*
 * Runs the campaign map scene. On start it finds or creates the shared CampaignData, then lays out
 * the map from the last mission result. After a success, the army pin moves to the latest
 * completed mission, the camera zooms out, new mission pins drop in one by one and narrative
 * dialogs play before pin input opens. After any other result, the available pins appear at once
 * and input opens straight away. _pinInputAllowed gates army and pin selection, _curPin holds the
 * pin chosen for deployment, and _createdPins tracks spawned pins so ClearPins can destroy them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CampaignController : MonoBehaviour
{	
	public GameObject PrefabMissionPin;
	public GameObject PrefabTutorialPin;
	public Transform MapLocation1;
	public Transform MapLocation2;
	public GameObject PlayerArmyPin;
	public GameObject NewArmyUnitEffect;
	public CampaignMissions Missions;
	public CampaignCameraController CampaignCamera;
	public UICampaignNarrative NarrativeUnit;
	public UICampaignNarrative NarrativeMission;
	public UICampaignMissionDetail MissionDetailDialog;
	public UICampaignStandingArmy PlayerStandingArmy;
	public UICampaignMenu CampaignMenu;
	
	private CampaignData _campaignData;
	private CampaignMapPin _curPin;
	private CampaignMapLocation[] _mapLocations;
	/// <summary>
	/// Every pin from CreateNewPin that has a CampaignMapPin component.
	/// </summary>
	private HashSet<CampaignMapPin> _createdPins = new HashSet<CampaignMapPin>();
	/// <summary>
	/// False during camera and pin animations and after deploying; it is set true only at the end
	/// of the narrative sequence or on the failure path.
	/// </summary>
	private bool _pinInputAllowed;
	
	// Use this for initialization
	void Start ()
	{
		AudioController.PlayAmbientTrack("AmbientMap");
		AudioController.PlayCampaignMapMusic();
		
		_mapLocations = GetComponentsInChildren<CampaignMapLocation>();
	
		// Lookup campaign data
		_campaignData = PersistentGameObject.Instance.GetComponent<CampaignData>();
		
		// First time run through.
		if (_campaignData == null)
		{
			// First run: the data is reset and autosaved to Slot1, then marked as a successful
			// Campaign0, so LoadSceneForCampaignData takes the success path and plays the
			// Campaign0 narrative.
			DebugBehaviour.Log("Creating new Campaign data...");
			_campaignData = PersistentGameObject.Instance.gameObject.AddComponent<CampaignData>();
			_campaignData.ResetCampaign();
			
			// Create autosave
			_campaignData.Save("Slot1");
			
			_campaignData.CurrentMissionID = Mission.TypeID.Campaign0;
		
			_campaignData.CurrentMissionResult = Mission.Result.Success;
			
			// The screen starts black; ZoomOutTarget hides this transition later.
			TransitionController.Instance.ShowTransition(TransitionController.TransitionType.Black, 0.01f);
		}

		LoadSceneForCampaignData();
	}
	
	void Update()
	{
		// While help is visible, all map keyboard input is ignored.
		if (HelpController.IsVisible)
		{
			return;
		}
		
		// Handle campaign menu input
		if (CampaignMenu.gameObject.activeInHierarchy )
		{
			if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
				CampaignMenu.HideMenu();
		}
		// Handle campaign map input
		else
		{
			// Dismiss current dialog
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				// Escape closes only the first open dialog in this order: unit narrative, mission
				// narrative, mission detail, standing army. That is one dialog per press.
				if(NarrativeUnit.gameObject.activeInHierarchy)
				{
					NarrativeUnit.Hide();
				}
				else if(NarrativeMission.gameObject.activeInHierarchy)
				{
					NarrativeMission.Hide();
				}
				else if(MissionDetailDialog.gameObject.activeInHierarchy)
				{
					MissionDetailDialog.Hide();
				}
				else if(PlayerStandingArmy.gameObject.activeInHierarchy)
				{
					PlayerStandingArmy.Hide();
				}
			}
			// Show campaign menu
			else if (Input.GetKeyDown(KeyCode.Menu))
			{
				CampaignMenu.ShowMenu();
			}
		}
	}
	
	public void OnPlayerArmySelected()
	{
		// Ignored while animations play or after deploying.
		if(!_pinInputAllowed)
		{
			return;	
		}
		
		AudioController.Play(SoundHookID.UI_MenuSlideIn);
		PlayerStandingArmy.LoadStandingArmy(_campaignData.PlayerArmy);
		PlayerStandingArmy.Show();
		
		NewArmyUnitEffect.SetActive(false);
	}
	
	public void OnMissionSelected(CampaignMapPin selectedPin)
	{
		if(!_pinInputAllowed)
		{
			return;	
		}
		
		// Remembered for DeployOnSelectedMission and DebugWinMission, which both read _curPin.
		_curPin = selectedPin;
		MissionDetailDialog.Show(selectedPin.Model);
		AudioController.Play(SoundHookID.UI_PaperSlide);
		
		//hide new pin
		if(_curPin.Model.MissionID == Mission.TypeID.Campaign0)
		{
			// Removes the pin's first child only if one exists, so selecting the pin again is
			// harmless.
			if(_curPin.transform.childCount > 0)
			{
				GameObject.Destroy (_curPin.transform.GetChild(0).gameObject);
			}
		}
	}
	
	/// <summary>
	/// Needs a pin chosen through OnMissionSelected. Result None marks the mission as under way. If
	/// the map loads while it is still None, LoadSceneForCampaignData takes the non-success branch.
	/// </summary>
	public void DeployOnSelectedMission()
	{	
		AudioController.Play(SoundHookID.UI_LaunchMission);
		_pinInputAllowed = false;
		PersistentGameObject.Instance.ActiveMission = _curPin.Model.MissionID;
		
		_campaignData.CurrentMissionID = _curPin.Model.MissionID;
		_campaignData.CurrentMissionResult = Mission.Result.None;
		StartCoroutine(CoroutineEnterMission());
	}
	
	/// <summary>
	/// Completes the selected mission in place: it records the mission, grants its rewards, saves,
	/// clears pins and rebuilds the map through the success path.
	/// </summary>
	public void DebugWinMission()
	{	
		_campaignData.AddCompletedMission(_curPin.Model.MissionID);
		_campaignData.CurrentMissionID = _curPin.Model.MissionID;
		_curPin.Model.TriggerRewards();
		_campaignData.CurrentMissionResult = Mission.Result.Success;
		
		ClearPins();
		_campaignData.Save();
		MissionDetailDialog.Hide();
		
		LoadSceneForCampaignData();
	}
	
	public void ReturnToMenu()
	{
		CampaignMenu.ShowMenu();
	}
	
	private void LoadSceneForCampaignData()
	{
		// Success on either final mission leaves for the main menu instead of building the map.
		if(_campaignData.CurrentMissionID == Mission.TypeID.Campaign12A || _campaignData.CurrentMissionID == Mission.TypeID.Campaign12B)
		{
			//special case our final level has no player returnmap, go to main menu
			if(_campaignData.CurrentMissionResult == Mission.Result.Success)
			{
				LevelLoader.Instance.LoadMainMenu();
				return;
			}
		}
		
		// Input stays off until the success-path coroutines finish; the failure path turns it back
		// on below.
		_pinInputAllowed = false;
		
		// Place player army at victory or defeat position
		if(_campaignData.CurrentMissionResult == Mission.Result.Success)
		{
			// Move player to completed mission location
			Mission.TypeID latestCompleteMissionID = Missions.GetLatestCompletedMissionID(_campaignData);
			DebugBehaviour.Log("LoadSceneForCampaignData - Mission Success: " + latestCompleteMissionID);
			PlayerArmyPin.transform.position = GetMapLocationForMissionID(latestCompleteMissionID).transform.position;
			
			CampaignCamera.SetCameraToZoomInPos(PlayerArmyPin.transform.position);
			StartCoroutine(CoroutineReturnFromMission(PlayerArmyPin.transform.position));
			
		}
		// (result lose) Create pin for failed mission
		else
		{
			Mission.TypeID latestCompleteMissionID = Missions.GetLatestCompletedMissionID(_campaignData);
			PlayerArmyPin.transform.position = GetMapLocationForMissionID(latestCompleteMissionID).transform.position;
			
			// Stays at the origin if the current mission isn't among the displayed missions.
			Vector3 cameraZoomPos = Vector3.zero;
			Mission[] toDisplayMissions = Missions.GetCurrentMissionsForCampaignData(_campaignData);
			
			for(int i = 0; i < toDisplayMissions.Length; i++)
			{
				var missionID = toDisplayMissions[i].MissionID;
				var mapLocation = GetMapLocationForMissionID(missionID);
				
				if(missionID == _campaignData.CurrentMissionID)
				{
					cameraZoomPos = mapLocation.transform.position;
				}
				
				var newPin = CreateNewPin(PrefabMissionPin, mapLocation.transform);
				newPin.LoadModel(toDisplayMissions[i]);
				newPin.ShowImmediate();
			}
			
			CampaignCamera.SetCameraToZoomInPos(cameraZoomPos);
			StartCoroutine(CoroutineReturnFromMission(cameraZoomPos));
			_pinInputAllowed = true;
		}
	}
	
	/// <summary>
	/// Holds the zoomed-in view for one second, zooms out and polls IsAnimating each frame. Pins
	/// are animated only after a success.
	/// </summary>
	IEnumerator CoroutineReturnFromMission(Vector3 cameraZoomPos)
	{
		yield return new WaitForSeconds(1f);
		
		CampaignCamera.ZoomOutTarget(cameraZoomPos);
		
		while(CampaignCamera.IsAnimating)
		{
			yield return null;
		}
		
		if(_campaignData.CurrentMissionResult == Mission.Result.Success)
		{
			StartCoroutine(CoroutineAnimateNewMissionPins());
		}	
	}
	
	/// <summary>
	/// Each pin takes 0.5 seconds, with its fall sound 0.3 seconds after Show; three missions mean
	/// 1.5 seconds before the narratives start.
	/// </summary>
	IEnumerator CoroutineAnimateNewMissionPins()
	{
		var activeMissions = Missions.GetCurrentMissionsForCampaignData(_campaignData);
			
		for(int i = 0; i < activeMissions.Length; i++)
		{
			var curID = activeMissions[i].MissionID;
			var mapLoc = GetMapLocationForMissionID(curID);
			
			var curPin = CreateNewPin(PrefabMissionPin, mapLoc.transform);
			
			curPin.LoadModel(activeMissions[i]);
			curPin.Show();
			
			yield return new WaitForSeconds(0.3f);
			
			AudioController.Play(SoundHookID.UI_Map_PinFall);
			
			yield return new WaitForSeconds(0.2f);
		}
		
		StartCoroutine(CoroutineAnimateNarrativeDialogs());
	}
	
	IEnumerator CoroutineAnimateNarrativeDialogs()
	{
		var missionID = Missions.GetLatestCompletedMissionID(_campaignData);
		NarrativeMission.LoadMissionCompleteNarrative(missionID);
		
		bool waitDialog = true;
		// One flag and handler serve both dialogs. The flag is reset to true before each Show and
		// cleared by WillHide, which ends the matching wait loop.
		System.Action WaitDialogDelegate = () => 
		{
			waitDialog = false;	
		};
	
		bool hasUnit = false;
		// Only Campaign3, Campaign5 and Campaign6 unlock a unit, whose narrative shows before the
		// mission narrative.
		switch(missionID)
		{
			case Mission.TypeID.Campaign3:
				hasUnit = true;
				NarrativeUnit.LoadUnitNarrative(UnitData.UnitType.Daqan_RiverwatchRider);
				break;
				
			case Mission.TypeID.Campaign5:
				hasUnit = true;
				NarrativeUnit.LoadUnitNarrative(UnitData.UnitType.Daqan_RuneGolem);
				break;
				
			case Mission.TypeID.Campaign6:
				hasUnit = true;
				NarrativeUnit.LoadUnitNarrative(UnitData.UnitType.Daqan_Roc);
				break;
		}
		
		if(hasUnit)
		{
			waitDialog = true;
			NewArmyUnitEffect.SetActive(true);
			NarrativeUnit.WillHide += WaitDialogDelegate;
			NarrativeUnit.Show();
			
			while(waitDialog)
			{
				yield return null;
			}
			
			// Detaching here keeps the handler from firing on later hides of the same dialog.
			NarrativeUnit.WillHide -= WaitDialogDelegate;
			yield return new WaitForSeconds(0.5f);
		}
		
		waitDialog = true;
		NarrativeMission.WillHide += WaitDialogDelegate;
		NarrativeMission.Show();
		while(waitDialog)
		{
			yield return null;
		}
		NarrativeMission.WillHide -= WaitDialogDelegate;
		
		// Swaps the Campaign0 pin for a tutorial pin with the same model and position; with
		// several pins, the one copied is whichever the set enumerates last.
		if(missionID == Mission.TypeID.Campaign0)
		{
			DebugBehaviour.Log("Replacing pin with Tutorial Pin");
			//replace pin with tutorial pos
			CampaignMapPin _prevPin = null;
			foreach(var pin in _createdPins)
			{
				_prevPin = pin;	
			}
			
			ClearPins();
			var mapLoc = GetMapLocationForMissionID(missionID);
			var curPin = CreateNewPin(PrefabTutorialPin, mapLoc.transform);
			curPin.LoadModel(_prevPin.Model);
			curPin.transform.position = _prevPin.transform.position;
		}
		
		// Input opens only now, after every dialog has closed.
		_pinInputAllowed = true;
	}
	
	/// <summary>
	/// Waits 0.2 s, then 1.5 s while the zoom tween runs, before loading the mission's map scene.
	/// </summary>
	IEnumerator CoroutineEnterMission()
	{
		AudioController.Play(SoundHookID.UI_Button);
		MissionDetailDialog.Hide();
		yield return new WaitForSeconds(0.2f);
		
		CampaignCamera.ZoomIntoTarget(_curPin.transform.position);
		yield return new WaitForSeconds(1.5f);
		
		// load next scene
		
		AudioController.StopAmbient();
		
		LevelLoader.Instance.LoadMap(_curPin.Model.MapScene);
	}
	
	/// <summary>
	/// Linear search that returns the first location whose MissionID matches, or logs an error and
	/// returns null.
	/// </summary>
	CampaignMapLocation GetMapLocationForMissionID(Mission.TypeID missionID)
	{
		for(int i = 0; i < _mapLocations.Length; i++)
		{
			if(_mapLocations[i].MissionID == missionID)
			{
				return _mapLocations[i];
			}
		}
		
		DebugBehaviour.LogError("Unable to find map location for mission iD: " + missionID);
		return null;
	}
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, but the set is emptied at once.
	/// </summary>
	void ClearPins()
	{
		foreach(var pin in _createdPins)
		{
			GameObject.Destroy(pin.gameObject);
		}
		
		_createdPins.Clear();
	}
	
	/// <summary>
	/// Spawns a pin under spawnLocation, wires its Selected event to OnMissionSelected and tracks
	/// it. A prefab without CampaignMapPin returns null and is neither wired nor tracked.
	/// </summary>
	CampaignMapPin CreateNewPin(GameObject prefabPin, Transform spawnLocation)
	{
		var pin = Instantiate(prefabPin) as GameObject;
		pin.transform.parent = spawnLocation;
		
		var pinscript = pin.GetComponent<CampaignMapPin>();
		
		if(pinscript != null)
		{
			pinscript.Selected += OnMissionSelected;
			_createdPins.Add(pinscript);
		}
		
		return pinscript;
	}
}
