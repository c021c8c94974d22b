/*
 * Holds one campaign's progress: the current mission and its result, the completed missions, the
 * player's army, the starting lore count and the Legend Hunter unlock. It writes this state to one
 * XML file per save slot under the persistent data path and reads it back. Awake and ResetCampaign
 * both build the default two-unit army. Load(string) calls ResetCampaign first, so any element
 * missing from the file keeps its fresh-campaign value. Save(string) records the slot name, so the
 * parameterless Save writes to the slot most recently saved or loaded. A separate PlayerPrefs
 * flag, not tied to any slot, records whether a campaign has ever been played.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;

public class CampaignData : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs has no bool type, so the flag is stored as the int 1 or 0.
	/// </summary>
	private const string kCampaignPlayedKey = "CampaignPlayed";

	private const string kParentElement = "CampaignData";
	private const string kElementCurrentMission = "CurrentMission";
	private const string kElementCurrentMissionResult = "CurrentMissionResult";
	private const string kParentElementCompletedMissions = "CompletedMissions";
	private const string kElementCompletedMission = "CompletedMission";

	private const string kParentPlayerArmy = "PlayerArmy";
	private const string kElementStartingLore = "StartingLore";

	private const string kElementLegendHunter = "LegendHunter";

	/// <summary>
	/// Set by Save(string) and Load(string) and emptied by ResetCampaign; Save() with no argument
	/// writes to whatever slot this holds.
	/// </summary>
	private string _slotName;

	// Save these as XML
	private Mission.TypeID _currentMissionID;
	private Mission.Result _currentMissionResult;
	private bool _legendHunterUnlocked = false;
	private List<Mission.TypeID> _completedMissions = new List<Mission.TypeID>();
	private List<PlayerArmyUnit> _playerArmy = new List<PlayerArmyUnit>();
	/// <summary>
	/// ResetCampaign restores this default of 1, and Load passes the same 1 as the last argument
	/// when reading the saved value.
	/// </summary>
	private int _startingLoreQty = 1;

	public List<PlayerArmyUnit> PlayerArmy { get { return _playerArmy; } }
	public Mission.TypeID CurrentMissionID { get { return _currentMissionID; } set { _currentMissionID = value; } }
	public Mission.Result CurrentMissionResult { get { return _currentMissionResult; } set { _currentMissionResult = value; } }
	public int StartingLoreQty { get { return _startingLoreQty; } set { _startingLoreQty = value; } }
	public bool LegendHunterUnlocked { get { return _legendHunterUnlocked; } set { _legendHunterUnlocked = value; } }

	/// <summary>
	/// True only when the current mission is one of the two final missions, 12A or 12B, and its
	/// recorded result is Success.
	/// </summary>
	public bool IsCampaignCompleted {  get { return (_currentMissionID == Mission.TypeID.Campaign12A || _currentMissionID == Mission.TypeID.Campaign12B) && _currentMissionResult == Mission.Result.Success; } }

	private void Awake()
	{
		// Seeding the army in Awake gives a campaign that is never loaded a usable army.
		CreateStartingArmy();
	}

	public void AddCompletedMission(Mission.TypeID idCompleted)
	{
		_completedMissions.Add(idCompleted);
	}

	public Mission.TypeID[] GetCompletedMissions()
	{
		return _completedMissions.ToArray();
	}

	public static bool WasCampaignPlayedBefore()
	{
		return (PlayerPrefs.GetInt(kCampaignPlayedKey, 0) != 0);
	}

	public static void SetCampaignPlayed(bool wasPlayed)
	{
		PlayerPrefs.SetInt(kCampaignPlayedKey, wasPlayed ? 1 : 0);
	}

	public void AddUnitToArmy(UnitData.UnitType unitID, int qty)
	{
		// Units of the same type are merged. For example, adding 2 of a type already held at 4
		// leaves one entry with 6. A type not yet held gets a new entry at its default cost.
		PlayerArmyUnit unit = _playerArmy.Find((PlayerArmyUnit unitToFind) => { return unitToFind.Type == unitID; } );
		if (unit != null)
		{
			unit.Qty += qty;
		}
		else
		{
			_playerArmy.Add(new PlayerArmyUnit(unitID, qty, UnitData.GetDefaultCostForUnitType(unitID)));
		}
	}

	public void InitializePlayerArmy(PlayerController playerToInitialize)
	{
		for (int i = 0; i < _playerArmy.Count; i++)
		{
			// Every type's quantity is copied to the controller first, and
			// DeployableUnitsInitialized is then called once, after all counts are set.
			playerToInitialize.SetMissionArmyCount(_playerArmy[i].Type, _playerArmy[i].Qty);
		}
		playerToInitialize.DeployableUnitsInitialized();
	}

	public void ResetCampaign()
	{
		_slotName = string.Empty;
		_completedMissions.Clear();
		CreateStartingArmy();
		_startingLoreQty = 1;
		_legendHunterUnlocked = false;
		// Campaign0 is seeded as completed so that CampaignMissions finds it as the latest
		// completed mission and opens Campaign1.
		_completedMissions.Add(Mission.TypeID.Campaign0);
		_currentMissionID = Mission.TypeID.Campaign0;
		_currentMissionResult = Mission.Result.Success;
	}

	public void AddCampaignAbilityToUnit(UnitController unit)
	{
		if (unit == null || unit.UnitData == null)
		{
			return;
		}

		// Only infantry units get the ability. AddMissingComponent leaves a unit that already has
		// the component unchanged, so calling this twice does not stack it.
		if (_legendHunterUnlocked && unit.UnitData.HasKeyword(UnitData.UnitKeyword.Infantry))
		{
			NGUITools.AddMissingComponent<UnitAbilityLegendHunter>(unit.gameObject);
		}
	}

	private void CreateStartingArmy()
	{
		// Clearing first means a call after a reset replaces the army instead of adding to it.
		_playerArmy.Clear();
		_playerArmy.Add(new PlayerArmyUnit(UnitData.UnitType.Daqan_CitadelGuard, 4, UnitData.GetDefaultCostForUnitType(UnitData.UnitType.Daqan_CitadelGuard)));
		_playerArmy.Add(new PlayerArmyUnit(UnitData.UnitType.Daqan_YeomanArcher, 3, UnitData.GetDefaultCostForUnitType(UnitData.UnitType.Daqan_YeomanArcher)));
	}

	// Saving and loading to XML
	public static bool DoesCampaignSlotExist(string slotName)
	{
		return File.Exists(GetSlotPathForSlotName(slotName));
	}

	public static void DeleteCampaignSlot(string slotName)
	{
		File.Delete(GetSlotPathForSlotName(slotName));
	}

	public void Save()
	{
		Save(_slotName);
	}

	public void Save(string slotName)
	{
		_slotName = slotName;

		var parentNode = new XElement(kParentElement);

		// Enum values are written as their names, which Load turns back into values with
		// Enum.Parse.
		parentNode.Add(new XElement(kElementCurrentMission, _currentMissionID));
		parentNode.Add(new XElement(kElementCurrentMissionResult, _currentMissionResult));
		parentNode.Add(new XElement (kElementStartingLore, _startingLoreQty));
		// XElement writes the bool as lowercase "true" or "false", and bool.TryParse in Load
		// accepts either case.
		parentNode.Add(new XElement(kElementLegendHunter, _legendHunterUnlocked));

		var completedMissionsNode = new XElement(kParentElementCompletedMissions);
		foreach (Mission.TypeID missionId in _completedMissions)
		{
			completedMissionsNode.Add(new XElement(kElementCompletedMission, missionId));
		}
		parentNode.Add(completedMissionsNode);

		var playerArmyNode = new XElement(kParentPlayerArmy);
		foreach (PlayerArmyUnit unit in _playerArmy)
		{
			// Load reads back only child elements named "ArmyUnit", so the element that Serialize
			// returns has to carry that name for the army to round-trip.
			playerArmyNode.Add(unit.Serialize());
		}
		parentNode.Add(playerArmyNode);

		var doc = new XDocument();
		doc.Add(parentNode);

		var saveFilePath = CampaignData.GetSlotPathForSlotName(_slotName);
		var dirName = System.IO.Path.GetDirectoryName(saveFilePath);
		DebugBehaviour.Log("Creating Directory at path: " + dirName + " Full Path: " + saveFilePath);
		// CreateDirectory does nothing when the folder already exists, so it is needed only on the
		// first save.
		Directory.CreateDirectory(dirName);
		doc.Save(saveFilePath);
		DebugBehaviour.Log("Campaign Data Saved: " + saveFilePath);
	}

	public void Load(string slotName)
	{
		// Resetting before reading keeps values from a previously loaded slot from leaking into
		// this one when the file lacks an element.
		ResetCampaign();

		_slotName = slotName;

		var filePath = GetSlotPathForSlotName(_slotName);
		DebugBehaviour.Log("Loading Campaign Data: " + filePath);
		// A missing or malformed file makes XDocument.Load throw out of this method; callers can
		// check DoesCampaignSlotExist first.
		var doc = XDocument.Load(filePath);
		var parentNode = doc.Element(kParentElement); 
		if (parentNode == null)
		{
			DebugBehaviour.Log("CampaignData.Load - Unable to find parent xml element");
			return;
		}

		Load(parentNode);
	}

	public void Load(XElement xmlParentElement)
	{
		try
		{
			// Each scalar is parsed in its own try block. A missing element (which makes Element
			// return null) or an unknown name only logs, and the reset default stays.
			_currentMissionID = (Mission.TypeID)Enum.Parse(typeof(Mission.TypeID), xmlParentElement.Element(kElementCurrentMission).Value);
		}
		catch (Exception exp)
		{
			DebugBehaviour.Log("CampaignData.Load - Unable to convert the active mission ID Reason: " + exp.ToString());
		}

		try
		{
			_currentMissionResult = (Mission.Result)Enum.Parse(typeof(Mission.Result), xmlParentElement.Element(kElementCurrentMissionResult).Value);
		}
		catch (Exception exp)
		{
			DebugBehaviour.Log("CampaignData.Load - Unable to convert the active mission result Reason: " + exp.ToString());
		}

		var completedMissionsParent = xmlParentElement.Element(kParentElementCompletedMissions);
		// Returning here also skips the lore, Legend Hunter and army elements, so all of them keep
		// their reset values.
		if (completedMissionsParent == null)
		{
			DebugBehaviour.Log("CampaignData.Load - Unable to find completed missions parent");
			return;
		}
		// The reset list holds Campaign0. Clearing it lets the file's list replace that list
		// entirely.
		_completedMissions.Clear();
		foreach (var missionNode in completedMissionsParent.Elements(kElementCompletedMission))
		{
			if (missionNode == null || string.IsNullOrEmpty(missionNode.Value)) { continue; }
			
			try
			{
				Mission.TypeID missionId =  (Mission.TypeID)Enum.Parse(typeof(Mission.TypeID), missionNode.Value);
				_completedMissions.Add(missionId);
			}
			catch (Exception exp)
			{
				DebugBehaviour.Log("Unable to parse completed mission: " + missionNode.Value + " Reason: " + exp.ToString());
			}
		}

		// Starting lore aren't guaranteed by a save file. An older version of a save file may not contain any Starting Lore amount.
		var startingLoreNode = xmlParentElement.Element(kElementStartingLore);
		if (startingLoreNode != null)
		{
			// Reads straight into the field.
			FENVIBEXTools.TryParseInt(startingLoreNode, out _startingLoreQty, 1);
			DebugBehaviour.Log("CampaignData.Load - Starting Lore: " + _startingLoreQty);
		}

		// Legend Hunter isn't guaranteed by a save file. An older version of a save file may not contain a bool for the ability.
		var legendHunterNode = xmlParentElement.Element(kElementLegendHunter);
		if (legendHunterNode != null)
		{
			// bool.TryParse sets the field to false when the text does not parse, so a malformed
			// value leaves the ability locked.
			bool.TryParse(legendHunterNode.Value, out _legendHunterUnlocked);
			DebugBehaviour.Log("CampaignData.Load - LegendHunterLoaded: " + _legendHunterUnlocked);
		}

		var playerArmyParent = xmlParentElement.Element(kParentPlayerArmy);
		if (playerArmyParent == null)
		{
			DebugBehaviour.Log("CompaignData.Load - Unable to find player army parent");
			return;
		}

		// The army is cleared only after its parent element is found, so a file without one keeps
		// the starting army.
		_playerArmy.Clear();

		foreach (var node in  playerArmyParent.Elements("ArmyUnit"))
		{
			if (node == null || string.IsNullOrEmpty(node.Value)) { continue;}

			// Nodes for which Deserialize returns null are dropped, and the remaining units load.
			PlayerArmyUnit unit = PlayerArmyUnit.Deserialize(node);
			if (unit != null)
			{
				_playerArmy.Add(unit);
			}
		}
	}


	public static string GetSlotPathForSlotName(string slotName)
	{
		// For example, slot "Slot1" maps to the persistent data path followed by
		// "/Campaign/Slot1.sav".
		return Application.persistentDataPath + "/Campaign/" + slotName + ".sav";
	}
}
