/*
 * Loads and describes a single battle mission from XML assets, and has helpers that build the same
 * player XML for generated games. The constructor reads the mission file's map, pass-and-play flag
 * and rewards. InitializeMission is a coroutine that must run before anything touches the win
 * conditions. It cleans the board, applies the terrain and the mission XML, and configures both
 * players in two passes. The win conditions are built during the player pass and initialized last.
 * Static helpers classify TypeID values by their integer ranges and build localization keys from
 * the enum name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Linq;

public class Mission
{
    /// <summary>
    /// Holds 0 (Campaign1) when the parameterless constructor is used, because that constructor
    /// sets no type and loads no XML.
    /// </summary>
    protected Mission.TypeID _missionType;
    /// <summary>
    /// Set from the mission XML's Map element in LoadBasicXMLData. InitializeMission loads its
    /// terrain from "Data/Maps/" plus this value.
    /// </summary>
    protected string _mapSceneName;
    protected string _missionVersion = "v0.0";

    // Element Constants
    const string kElementDeploymentUnits = "DeploymentUnits";
    const string kElementDeployUnit = "DeployUnit";

    // Attribute Constants
    const string kAttributeType = "type";
    /// <summary>
    /// Count written for every non-hero unit in generated skirmish deployment lists. Hero units get
    /// a count of 1 instead.
    /// </summary>
    const int kDefaultSkirmishDeployCount = 20;

    /// <summary>
    /// Both win conditions stay null until CoroutineLoadMissionPlayerXML deserializes them. Until
    /// InitializeMission finishes, methods that call into them without a null check will fail.
    /// </summary>
    private WinConditionBase _player0WinCondition;
    private WinConditionBase _player1WinCondition;

    private List<MissionRewardBase> _rewards;

    private bool _isPassAndPlay = false;

    /// <summary>
    /// Set only on the last step of InitializeMission, so it stays false if any step exits early.
    /// </summary>
    private bool _isInitialized = false;

    public enum Result
    {
        None,
        Success,
        Failure
    }

    /// <summary>
    /// The range checks below compare the integer values, so the order and explicit numbers matter.
    /// Campaign1 through Campaign12B are 0 to 20, and U1 to U3 are 21 to 23.
    /// </summary>
    public enum TypeID
    { 
        Invalid = -1,

        Campaign1,

        Campaign2A,
        Campaign2B,

        Campaign3,
        Campaign4A,
        Campaign4B,
        
        Campaign5,
        Campaign6,
        
        Campaign7A,
        Campaign7B,
        
        Campaign8A,
        Campaign8B,
        
        Campaign9,

        Campaign10A,
        Campaign10B,
        
        Campaign11A,
        Campaign11B,
        Campaign11C,
        Campaign11D,
        
        Campaign12A,
        Campaign12B,

        U1,
        U2,
        U3,

        /// <summary>
        /// Starts a second block at 100, so HoldTheLine is 101, KingOfHill 102, Campaign0 103, and
        /// Skirmish1 to Skirmish10 are 104 to 113. Campaign0 lies outside the 0 to 99 range that
        /// IsCampaignMission accepts.
        /// </summary>
        Skirmish = 100,
        HoldTheLine,
        KingOfHill,
        
        Campaign0,
        
        Skirmish1,
        Skirmish2,
        Skirmish3,
        Skirmish4,
        Skirmish5,
        Skirmish6,
        Skirmish7,
        Skirmish8,
        Skirmish9,
        Skirmish10
    }

    #region Constructors...

    /// <summary>
    /// Leaves _missionType, _mapSceneName and the win conditions at their defaults; only the reward
    /// list is created, so LoadBasicXMLData can append to it.
    /// </summary>
    public Mission()
    {
        _rewards = new List<MissionRewardBase>();
    }

    /// <summary>
    /// LoadBasicXMLData calls the virtual LoadMissionXML, so a subclass override runs before that
    /// subclass's own constructor body has executed.
    /// </summary>
    public Mission(Mission.TypeID typeID) : this()
    {
        _missionType = typeID;
        LoadBasicXMLData();
    }

    #endregion

    #region Properties...

    public Mission.TypeID MissionID
    {
        get { return _missionType; }
    }

    public string Name
    {
        get { return GetMissionTitle(_missionType); }
    }

    public string Description
    {
        get { return GetMissionDescription(_missionType); }
    }

    public string LocationName
    {
        get { return GetMissionLocation(_missionType); }
    }

    public string Version
    {
        get { return _missionVersion; }
    }

    public string MapScene
	{
		get { return _mapSceneName; }
	}

    public bool IsPassAndPlay
    {
        get { return _isPassAndPlay; }
    }

    public List<MissionRewardBase> Rewards
    {
        get { return _rewards; }
        // Replaces the list that LoadBasicXMLData filled. TriggerRewards tolerates null here.
        set { _rewards = value; }
    }

    public WinConditionBase Player0WinCondition
    {
        get { return _player0WinCondition; }
    }

    public WinConditionBase Player1WinCondition
    {
        get { return _player1WinCondition; }
    }

    public bool IsInitialized
    {
        get { return _isInitialized; }
    }

    #endregion

    #region Init...

    /// <summary>
    /// Initialize the mission. The hex board is cleaned, then the terrain, the mission data and the players are loaded.
    /// </summary>
	public IEnumerator InitializeMission(PlayerController player0, PlayerController player1, HexBoard board)
    {
        // Each early exit below leaves IsInitialized false, and the callers get no other failure
        // signal. Between the steps, "yield return null" spreads the work over frames.
        if (player0 == null || player1 == null)
        {
            DebugBehaviour.LogError("Trying to initialize quest with null player.");
            yield break;
        }

        if (board == null)
        {
            DebugBehaviour.LogError("No HexBoard found!");
            yield break;
        }

		// Cannot determine which mission to load
		if ( _missionType == Mission.TypeID.Invalid )
		{
			DebugBehaviour.Log("Unable to determine mission ID");
			yield break;
		}		

        // Runs on the persistent object so the coroutine survives independently of this plain
        // class. The board must be fully cleaned before new terrain is written.
        yield return PersistentGameObject.Instance.StartCoroutine(HexBoardFactory.CoroutineCleanBoard(board));

        DebugBehaviour.Log("Loading Mission " + _missionType + "...");
		// Uses the map name read at construction, for example a Map value of "Valley" gives
		// "Data/Maps/Valley".
		XElement terrainXML = FENVIBEXTools.GetXElementFromAsset("Data/Maps/" + _mapSceneName);

		HexBoardFactory.ApplyTerrainXMLToBoard(terrainXML, HexBoard.GetAllHexes());
        yield return null;

        // Reloads the mission file instead of caching it from the constructor, going through the
        // virtual loader so subclasses can supply their own XML.
        XElement missionXml = LoadMissionXML();
        if (missionXml == null)
        {
            DebugBehaviour.LogError("Failed to load mission " + _missionType);
            yield break;
        }
        yield return null;

        // ApplyMissionXmlToBoard reports failure by returning false. The coroutine then stops
        // without logging anything further.
        if (!HexBoardFactory.ApplyMissionXmlToBoard(board, missionXml))
        {
            yield break;
        }
        yield return null;

        NGUITools.AddMissingComponent<NPCWanderController>(GameController.Instance.UnitsParentTransform.gameObject);
        yield return null;

        // Waits for both players to be fully loaded, which is also where the two win conditions
        // are created.
        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineLoadMissionPlayerXML(player0, player1, missionXml));
        yield return null;

        // The arguments are swapped for player 1, so each condition receives its own player first
        // and the opponent second.
        _player0WinCondition.InitializeWinCondition(player0, player1);
        _player1WinCondition.InitializeWinCondition(player1, player0);
        _isInitialized = true;
    }

    #endregion

    #region Public Methods...

    // Used to get the heat map weight for a Player.
    public float GetHexWeightForPlayer(HexController hex, int playerId)
    {
        // Any playerId other than 0 uses player 1's condition. The result is whatever the win
        // condition assigns as heat-map weight for the hex.
        return (playerId == 0) ? Player0WinCondition.GetHexWeight( hex ): Player1WinCondition.GetHexWeight( hex );        
    }

    // Used to get the heat map weight for a single unit.
    public float GetHexWeightForUnit(HexController hex, UnitController unit)
    {
        // Returns 0 for missing input instead of asking a win condition. The owning player is
        // taken from the unit's data, not passed in.
        if (hex == null || unit == null)
        {
            return 0;
        }

        return (unit.UnitData.PlayerID == 0) ? Player0WinCondition.GetHexWeight(hex, unit) : Player1WinCondition.GetHexWeight(hex, unit);
    }

    public bool IsGoalHexForPlayer( HexController hex, int playerId )
    {
        if ( hex == null )
        {
            return false;
        }

        // Like the weight methods, every ID other than 0 is treated as player 1.
        if (playerId == 0)
        {
            return _player0WinCondition.IsGoalHex (hex);
        } 

        return _player1WinCondition.IsGoalHex (hex);
    }

    public WinConditionBase GetWinConditionForPlayerID( int playerID )
    {
        if ( playerID == 0 )
        {
            return _player0WinCondition;
        }
        else
        {
            return _player1WinCondition;
        }
    }

    /// <summary>
    /// Causes the Win Conditions to calculate the current status of goals
    /// </summary>
    public void CalculateGoals()
    {
        // Both win conditions must exist, so this is only valid after InitializeMission has
        // completed.
        _player0WinCondition.CalculateGoalHexes();
        _player1WinCondition.CalculateGoalHexes();
    }

    public void Cleanup()
    {
        // Null checks let Cleanup run even when initialization stopped before the win conditions
        // were created.
        if (_player0WinCondition != null)
		    _player0WinCondition.Cleanup();
        if (_player1WinCondition != null)
            _player1WinCondition.Cleanup();
    }

    public void TriggerRewards()
    {
        // Add Rewards
        if ( Rewards != null )
        {
            // Each reward executes in list order. The mission is then recorded as unlocked even
            // when there are no rewards.
            foreach ( MissionRewardBase reward in Rewards )
            {
                reward.ExecuteReward ();
            }
        }

        GameUnlocks.AddUnlockedMission ( _missionType );
    }

    #endregion

    #region Static Methods...

    public static Mission.TypeID ParseMissionID(string value)
    {
        Mission.TypeID type = Mission.TypeID.Invalid;

        try
        {
            // Enum.Parse is case-sensitive here and also accepts numeric strings, so "100" yields
            // Skirmish. Any exception is logged and Invalid is returned.
            type = (Mission.TypeID)Enum.Parse(typeof(Mission.TypeID), value);
        }
        catch (Exception e)
        {
            DebugBehaviour.Log("Unable to parse mission id: " + value + " Exception: " + e);
        }

        return type;
    }

    public static List<Mission.TypeID> GetAllCampaignMissions()
    {
        // Walks the contiguous values 0 to 20, giving 21 missions.
        List<Mission.TypeID> temp = new List<TypeID>(32);

        for (Mission.TypeID i = Mission.TypeID.Campaign1; i <= Mission.TypeID.Campaign12B; ++i)
        {
            temp.Add(i);
        }

        return temp;
    }

    public static List<Mission.TypeID> GetAllExpansion1Missions()
    {
        List<Mission.TypeID> temp = new List<TypeID>(4);

        // Covers U1 to U3 (21 to 23), giving 3 missions.
        for (Mission.TypeID i = Mission.TypeID.U1; i <= Mission.TypeID.U3; ++i)
        {
            temp.Add(i);
        }

        return temp;
    }

    public static bool IsCampaignMission(Mission.TypeID type)
    {
        // Accepts every value from 0 to 99, which includes the expansion missions U1 to U3 and
        // excludes Invalid and the whole block starting at Skirmish.
        return ( (int)type >= 0) && ( (int)type < (int)TypeID.Skirmish);
    }

    public static bool IsBaseGameCampaignMission(Mission.TypeID type)
    {
        // Upper bound is Campaign12B (20), so U1 to U3 are excluded.
        return ((int)type >= 0) && ((int)type <= (int)TypeID.Campaign12B);
    }

    public static bool IsExpansion1CampaignMission(Mission.TypeID type)
    {
        return ((int)type >= (int)TypeID.U1) && ((int)type <= (int)TypeID.U3);
    }

    public static bool IsExpansion1Skirmish(Mission.TypeID type)
    {
        // Skirmish6 to Skirmish10 are 109 to 113.
        return ((int)type >= (int)TypeID.Skirmish6) && ((int)type <= (int)TypeID.Skirmish10);
    }

    public static string GetMissionTitle(Mission.TypeID type)
    {
        // The key is built from the enum name, for example Campaign2A gives
        // "Mission_Campaign2A_Title". The other text helpers follow the same pattern.
        return Localization.Get(string.Format("Mission_{0}_Title", type));
    }

    public static string GetMissionDescription(Mission.TypeID type)
    {
        return Localization.Get(string.Format("Mission_{0}_Description", type));
    }

    public static string GetMissionGoal(Mission.TypeID type)
    {
        return Localization.Get(string.Format("Mission_{0}_Goal", type));
    }

    public static string GetAsymmetricalGoal(Mission.TypeID type, int playerId)
    {
        // For example, U1 with player 1 looks up "Mission_U1_Goal_1". If that key is absent, it
        // falls back to the shared "Mission_U1_Goal".
        string playerSpecificString = string.Format("Mission_{0}_Goal_{1}", type, playerId);
        if (!Localization.Exists(playerSpecificString))
        {
            return GetMissionGoal(type);
        }

        return Localization.Get(playerSpecificString);
    }

    public static string GetMissionSpeechPerson(Mission.TypeID type)
    {
        string key = string.Format("Mission_{0}_Speech_Person", type);
        // Returns an empty string instead of calling Localization.Get when the key is not defined.
        return Localization.Exists(key) ? Localization.Get(string.Format("Mission_{0}_Speech_Person", type)) : string.Empty;
    }

    public static string GetMissionSpeechDialogue(Mission.TypeID type)
    {
        string key = string.Format("Mission_{0}_Speech_Dialogue", type);
        // Returns an empty string when the dialogue key is absent, so callers can test for empty
        // to skip the speech.
        return Localization.Exists(key) ? Localization.Get(string.Format("Mission_{0}_Speech_Dialogue", type)) : string.Empty;
    }

    public static string GetMissionLocation(Mission.TypeID type)
    {
        return Localization.Get(string.Format("Mission_{0}_Location", type));
    }

    /// <summary>
    /// This and the following XElementAdd helpers write the same element names that the loaders in
    /// this class read back. The loaders read Faction, Controller, Difficulty, PlayerName,
    /// PlayerColor and MaxDeployment for a player, and PassAndPlay for the mission. Null parents
    /// are ignored.
    /// </summary>
    public static void XElementAddPlayerFaction(XElement playerParent, Faction factionType)
    {
        if (playerParent != null)
        {
            playerParent.Add(new XElement("Faction", factionType));
        }
    }

    public static void XElementAddPlayerDeploymentLimit(XElement playerParent, int value)
    {
        if (playerParent != null)
        {
            playerParent.Add(new XElement("MaxDeployment", value));
        }
    }

    /// <summary>
    /// NetID is not read by the base class. AssignNetIDs is the hook where a subclass can consume
    /// it.
    /// </summary>
    public static void XElementAddPlayerNetID(XElement playerParent, int netID)
    {
        if (playerParent != null)
        {
            playerParent.Add(new XElement("NetID", netID));
        }
    }

    public static void XElementAddPlayerName(XElement xmlPlayerParent, string name)
    {
        if (xmlPlayerParent != null)
        {
            xmlPlayerParent.Add(new XElement("PlayerName", name));
        }
    }

    /// <summary>
    /// UseAltColor is written here but is not read by any loader in this class.
    /// </summary>
    public static void XElementAddPlayerAltColor(XElement xmlPlayerParent, bool useAltColor)
    {
        if (xmlPlayerParent != null)
        {
            xmlPlayerParent.Add(new XElement("UseAltColor", useAltColor));
        }
    }

    public static void XElementAddPlayerColor(XElement xmlPlayerParent, PlayerData.PlayerColor color)
    {
        if (xmlPlayerParent != null)
        {
            xmlPlayerParent.Add(new XElement("PlayerColor", color));
        }
    }

    public static void XElementAddPlayerControllerType(XElement xmlPlayerParent, string controllerType)
    {
        if (xmlPlayerParent != null)
        {
            xmlPlayerParent.Add(new XElement("Controller", controllerType));
        }
    }

    /// <summary>
    /// The loader only reads Difficulty back when the Controller element makes the player an AI.
    /// </summary>
    public static void XElementAddDifficulty(XElement xmlPlayerParent, AIBaseLogic.AIDifficulty difficulty)
    {
        if (xmlPlayerParent != null)
        {
            xmlPlayerParent.Add(new XElement("Difficulty", difficulty));
        }
    }

    /// <summary>
    /// Read back by LoadBasicXMLData with bool.Parse, which accepts the "True"/"False" text this
    /// writes.
    /// </summary>
    public static void XElementAddPassAndPlay(XElement xmlMissionParent, bool isPassAndPlay)
    {
        if (xmlMissionParent != null)
        {
            xmlMissionParent.Add(new XElement("PassAndPlay", isPassAndPlay));
        }
    }

    /// <summary>
    /// Builds a DeploymentUnits element in the format CoroutineLoadMissionPlayerAdvancedXML reads:
    /// a type attribute with the unit name, and the count as element text. Each faction gets five
    /// base units at 20 each, plus unlock-gated extras.
    /// </summary>
    public static void XElementAddAllStandardDeploymentUnitsForFaction(XElement xmlPlayerParent, Faction faction, GameUnlocks.UnitUnlockPacket unlocks)
    {
        XElement deploymentUnitElement = new XElement(kElementDeploymentUnits);

        if (deploymentUnitElement != null)
        {
            switch (faction)
            {
                case Faction.Daqan:
                    deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Daqan_CitadelGuard"), kDefaultSkirmishDeployCount));
                    deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Daqan_YeomanArcher"), kDefaultSkirmishDeployCount));
                    deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Daqan_RiverwatchRider"), kDefaultSkirmishDeployCount));
                    deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Daqan_RuneGolem"), kDefaultSkirmishDeployCount));
                    deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Daqan_Roc"), kDefaultSkirmishDeployCount));

                    // Hero units such as Daqan_Baron and Bandit_King are given a count of 1. Other
                    // unlocked units get the default count.
                    if (unlocks.UnlockedKellaran)
                    {
                        deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Daqan_KelleranCavalry"), kDefaultSkirmishDeployCount));
                    }
                    if (unlocks.UnlockedBaron)
                    {
                        deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Daqan_Baron"), 1));
                    }
                    if (unlocks.UnlockedBandits)
                    {
                        deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Bandit_King"), 1));
                        deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Bandit_Swordsman"), kDefaultSkirmishDeployCount));
                        deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Bandit_Crossbowman"), kDefaultSkirmishDeployCount));
                    }
                    if (unlocks.UnlockedIronbound)
                    {
                        deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Daqan_Ironbound"), kDefaultSkirmishDeployCount));
                    }
                    if (unlocks.UnlockedBattlemage)
                    {
                        deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Daqan_GreyhavenBattlemage"), kDefaultSkirmishDeployCount));
                    }
                    break;
                case Faction.Uthuk:
                    deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Uthuk_BloodHarvester"), kDefaultSkirmishDeployCount));
                    deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Uthuk_ViperLegion"), kDefaultSkirmishDeployCount));
                    deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Uthuk_Fleshripper"), kDefaultSkirmishDeployCount));
                    deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Uthuk_Obscene"), kDefaultSkirmishDeployCount));
                    deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Uthuk_ChaosLord"), kDefaultSkirmishDeployCount));

                    if (unlocks.UnlockedRavos)
                    {
                        deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Uthuk_Ravos"), 1));
                    }
                    if (unlocks.UnlockedMalaana)
                    {
                        deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Uthuk_BloodSister"), 1));
                    }
                    if (unlocks.UnlockedDoomBringer)
                    {
                        deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Uthuk_DoomBringer"), kDefaultSkirmishDeployCount));
                    }
                    if (unlocks.UnlockedGrotesque)
                    {
                        deploymentUnitElement.Add(new XElement(kElementDeployUnit, new XAttribute(kAttributeType, "Uthuk_Grotesque"), kDefaultSkirmishDeployCount));
                    }
                    break;
                // Any other faction produces an empty DeploymentUnits element, which still gets
                // added to the parent.
                default:
                    break;
            }

            xmlPlayerParent.Add(deploymentUnitElement);
        }
    }

    #endregion

    #region Load From File...

    /// <summary>
    /// Get the mission xml.
    /// </summary>
    /// <returns>The mission XML.</returns>
    protected virtual XElement LoadMissionXML()
	{
		// Routes through the static overload by default. Constructor loading and InitializeMission
		// both call this virtual method, so an override changes both.
		return LoadMissionXML (_missionType);
	}

	public static XElement LoadMissionXML( Mission.TypeID missionType )
	{
		// For example, Campaign3 loads "Data/Missions/Campaign3". A missing asset surfaces to
		// callers as null.
		XElement missionXml = FENVIBEXTools.GetXElementFromAsset("Data/Missions/" + missionType);
		return missionXml;
	}

	/// <summary>
	/// Empty in the base class. It is called first for each player in the advanced pass, before the
	/// deployment limit and units are set.
	/// </summary>
	protected virtual void AssignNetIDs( PlayerController player, XElement xmlPlayerParent )
	{
	}

	protected void LoadBasicXMLData()
	{
		XElement missionXML = LoadMissionXML();

		// Returning early here leaves the map name null, the pass-and-play flag false and no
		// rewards.
		if ( missionXML == null )
		{
			DebugBehaviour.Log ("Unable to create mission of type: " + _missionType + " at path: Data/Missions/" + _missionType);
			return;
		}

		XElement elementMap = missionXML.Element("Map");
		// A mission without a Map element also skips the PassAndPlay and Rewards parsing below.
		if (elementMap == null)
		{
			DebugBehaviour.Log("Unable to load mission's terrain: " + missionXML.Element("Map"));
			return;
		}
		_mapSceneName = elementMap.Value;

		XElement elementPassAndPlay = missionXML.Element("PassAndPlay");
		if ( elementPassAndPlay != null )
		{
			// bool.Parse is case-insensitive but throws on any text other than true or false.
			_isPassAndPlay = bool.Parse (elementPassAndPlay.Value);
		}

		// ParseRewards returns null both when Rewards is absent and when no entry deserializes,
		// hence the null check.
		List<MissionRewardBase> rewards = ParseRewards( missionXML );

        if ( rewards != null )
		{
			if ( _rewards != null )
			{
				_rewards . AddRange ( rewards );
			}
		}
    }

	public static List<MissionRewardBase> ParseRewards( XElement elementMission )
	{
		List<MissionRewardBase> rewards = null;

		// A missing Rewards element is only logged. The caller gets null, not an empty list.
		var elementRewards = elementMission.Element("Rewards");
		if (elementRewards == null)
		{
			DebugBehaviour.Log("Unable to load mission's rewards");
		}
		else
		{
			MissionRewardBase reward = null;

			foreach ( var elementReward in elementRewards.Elements("Reward") )
			{
				// Entries that deserialize to null are skipped. The list is created lazily on the
				// first valid reward.
				reward = MissionRewardBase.Deserialize( elementReward );

				if ( reward != null )
				{
					if ( rewards == null )
					{
						rewards = new List<MissionRewardBase> (6);
					}

					rewards . Add (reward);
				}
			}
		}

		return rewards;
	}

	private IEnumerator CoroutineLoadMissionPlayerXML(PlayerController p0, PlayerController p1, XElement missionXml)
    {
        int pID = 0;
        PlayerController curPlayer = null;
        
        // Player elements are processed in two passes. Every player's faction, controller and
        // color is set before either player's deployment, units or win condition is loaded.
        var playerElements = missionXml.Elements("Player");
        if (playerElements != null)
        {
            foreach (var playerElement in playerElements)
            {
                // Reads the id attribute's text. Non-numeric ids are logged and that element is
                // skipped in this pass.
                if (!int.TryParse(playerElement.Attribute("id").Value, out pID))
                {
                    DebugBehaviour.Log("Unable to load xml parent id");
                    continue;
                }

                // Only id 0 maps to p0; any other number, such as 1 or 2, maps to p1.
                curPlayer = (pID == 0) ? p0 : p1;
                LoadMissionPlayerBasicXML(curPlayer, playerElement);
            }
            
            foreach (var playerElement in playerElements)
            {
                if (!int.TryParse(playerElement.Attribute("id").Value, out pID))
                {
                    DebugBehaviour.Log("Unable to load xml parent id");
                    continue;
                }

                curPlayer = (pID == 0) ? p0 : p1;
                // Each player's advanced load is awaited before the next begins, so player 0's win
                // condition and units exist before player 1's are built when player 0 comes first.
                yield return PersistentGameObject.Instance.StartCoroutine(CoroutineLoadMissionPlayerAdvancedXML(curPlayer, playerElement));
            }
        }
    }

    private void LoadMissionPlayerBasicXML(PlayerController curPlayer, XElement xmlPlayerParent)
    {
        var playerSideAttribute = xmlPlayerParent.Attribute("side");
        if (playerSideAttribute != null)
        {
            // Only the exact, case-sensitive value "Top" turns the alternate camera on. Any other
            // side value turns it off.
            curPlayer.Data.UseAltCamera = playerSideAttribute.Value.Equals("Top");
        }

        var factionElement = xmlPlayerParent.Element("Faction");
        if (factionElement != null)
        {
            string factionValue = factionElement.Value;
            try
            {
                // Parsed case-insensitively. On failure the faction keeps its previous value,
                // which also decides the default color below.
                curPlayer.Data.Faction = (Faction)Enum.Parse(typeof(Faction), factionValue, true);
            }
            catch (Exception e)
            {
                DebugBehaviour.Log("Unable to parse faction string: " + factionValue + " Exception: " + e.ToString());
            }
        }

        var controllerElement = xmlPlayerParent.Element("Controller");
        if (controllerElement != null)
        {
            // The comparison is case-insensitive. An AI player always has the alternate camera
            // turned off, overriding the side attribute read above.
            if (string.Compare(controllerElement.Value, "AI", true) == 0)
            {
                curPlayer.IsAI = true;
                curPlayer.Data.UseAltCamera = false;
            }
            else
            {
                curPlayer.IsAI = false;
            }
        }

        // IsAI keeps its prior value when there is no Controller element, so difficulty is read
        // whenever the player is already an AI.
        if (curPlayer.IsAI)
        {
            var difficultyElement = xmlPlayerParent.Element("Difficulty");
            // IsDefined is case-sensitive and accepts defined names or numeric values. Anything
            // else leaves the difficulty unchanged.
            if (difficultyElement != null && Enum.IsDefined(typeof(AIBaseLogic.AIDifficulty), difficultyElement.Value))
            {
                curPlayer.Difficulty = (AIBaseLogic.AIDifficulty)Enum.Parse(typeof(AIBaseLogic.AIDifficulty), difficultyElement.Value);
            }
        }

        var playerNameElement = xmlPlayerParent.Element("PlayerName");
        if (playerNameElement != null)
        {
            curPlayer.Data.PlayerName = playerNameElement.Value;
        }

        var playerColorElement = xmlPlayerParent.Element("PlayerColor");
        if (playerColorElement != null)
        {
            // A present but unrecognised color only logs a warning and keeps the current color.
            // The faction default is used only when the element is missing.
            if (Enum.IsDefined(typeof(PlayerData.PlayerColor), playerColorElement.Value))
            {
                curPlayer.Data.Color = (PlayerData.PlayerColor)Enum.Parse(typeof(PlayerData.PlayerColor), playerColorElement.Value);
            }
            else
            {
                DebugBehaviour.LogWarning("Unable to parse player color");
            }
        }
        else
        {
            // Depends on the faction parsed earlier in this method, so the faction must be read
            // before the color.
            curPlayer.Data.Color = PlayerData.GetDefaultColor(curPlayer.Data.Faction);
        }
    }

    private IEnumerator CoroutineLoadMissionPlayerAdvancedXML(PlayerController curPlayer, XElement xmlPlayerParent)
    {
		AssignNetIDs( curPlayer, xmlPlayerParent );
        // GetMaxDeployment yields -1 when no MaxDeployment value can be parsed.
        curPlayer.Data.MaxDeploymentLimit = GetMaxDeployment(xmlPlayerParent);

        HexController curHex = null;
        int xCoord = 0;
        int yCoord = 0;

        var deployHexParent = xmlPlayerParent.Element("DeployableHexes");
        if (deployHexParent != null)
        {
            foreach (var deployXML in deployHexParent.Elements("Deployable"))
            {
                // Entries whose text is not "x,y" are skipped. Coordinates with no matching hex
                // are also skipped.
                if (!GetCoordsFromXml(deployXML.Value, out xCoord, out yCoord))
                {
                    continue;
                }

                curHex = HexBoard.GetHex(xCoord, yCoord);

                if (curHex != null)
                {
                    // Marks the hex as deployable for this player, and the component reads its own
                    // settings from the same XML element.
                    MissionHexDeployable deployHex = curHex.gameObject.AddComponent<MissionHexDeployable>();
                    deployHex.PlayerID = curPlayer.Data.ID;
                    deployHex.InitializeHex(deployXML);
                }
            }
        }

        // deployable units
        UnitData.UnitType newUnitID = UnitData.UnitType.Invalid;

        var deployUnits = xmlPlayerParent.Element(kElementDeploymentUnits);
        int numDeployUnits = 0;
        if (deployUnits != null)
        {
            foreach (var deployUnit in deployUnits.Elements(kElementDeployUnit))
            {
                // Each DeployUnit has a type attribute naming the unit and a count as its text,
                // for example type="Daqan_Roc" with text "20". Unknown types and non-numeric
                // counts are skipped.
                newUnitID = UnitData.UnitTypeParseString(deployUnit.Attribute(kAttributeType).Value);
                if (newUnitID == UnitData.UnitType.Invalid)
                {
                    continue;
                }

                if (!int.TryParse(deployUnit.Value, out numDeployUnits))
                {
                    continue;
                }

                // In normal games (not custom, not debug) only Bandit_Swordsman,
                // Bandit_Crossbowman and Daqan_KelleranCavalry are gated here, and they are
                // dropped unless the matching global unlock is set.
                if (!GameController.Instance.IsCustomGame)
                {
                    if (!PersistentGameObject.Instance.IsDebugGame)
                    {
                        if ((newUnitID == UnitData.UnitType.Bandit_Swordsman || newUnitID == UnitData.UnitType.Bandit_Crossbowman) &&
                            !GameUnlocks.UnlockBandits)
                        {
                            continue;
                        }
                        else if (newUnitID == UnitData.UnitType.Daqan_KelleranCavalry && !GameUnlocks.UnlockKellaran)
                        {
                            continue;
                        }
                    }
                }

                curPlayer.SetMissionArmyCount(newUnitID, numDeployUnits);
            }
        }

        // Signals that the deployable army list is complete. The cache step below reads
        // DeployableUnits, so it must come after this.
        curPlayer.DeployableUnitsInitialized();
        yield return null;

        if (curPlayer.IsAI == false)
        {
            // Only human players get temporary units cached, one per deployable type.
            yield return PersistentGameObject.Instance.StartCoroutine(UnitManager.CoroutineCacheTempUnits(curPlayer.DeployableUnits.Select(armyUnit => armyUnit.Type), curPlayer));
        }
        
        // Preplaced Units are created with a spawn effect; NPCs on the next step are created
        // without one.
        CreateUnitsForPlayer(xmlPlayerParent.Element("Units"), "Unit", curPlayer.Data.ID, curPlayer.Data.Faction, true);
        yield return null;

        CreateUnitsForPlayer(xmlPlayerParent.Element("NPCs"), "NPC", curPlayer.Data.ID, curPlayer.Data.Faction, false);
        yield return null;

        // Player data ID 0 fills player 0's slot and any other ID fills player 1's. Deserialize is
        // given null when no WinCondition element exists.
        if (curPlayer.Data.ID == 0)
        {
            _player0WinCondition = WinConditionBase.Deserialize(xmlPlayerParent.Element("WinCondition"));
        }
        else
        {
            _player1WinCondition = WinConditionBase.Deserialize(xmlPlayerParent.Element("WinCondition"));
        }

        // restricted lore cards
        var restrictedLoreElements = xmlPlayerParent.Element("RestrictedLoreList");
        if (restrictedLoreElements != null)
        {
            LoreCardID curId = LoreCardID.INVALID;
            // Every child element is read by its text regardless of its name. Only names defined
            // in LoreCardID are added to the player's restricted list.
            foreach (var restrictedLoreElement in restrictedLoreElements.Elements())
            {
                if (Enum.IsDefined(typeof(LoreCardID), restrictedLoreElement.Value))
                {
                    curId = (LoreCardID)Enum.Parse(typeof(LoreCardID), restrictedLoreElement.Value);
                    curPlayer.AddRestrictedLoreID(curId);
                }
            }
        }
    }

    protected virtual int GetMaxDeployment(XElement element)
    {
        if (element == null)
        {
            // -1 is also the fallback passed to TryParseInt, so a null element and a missing or
            // unparsable MaxDeployment give the same result.
            return -1;
        }

        int deployMax;
        FENVIBEXTools.TryParseInt(element.Element("MaxDeployment"), out deployMax, -1);
        return deployMax;
    }

    private void CreateUnitsForPlayer(XElement xmlParentNode, string elementName, int playerID, Faction faction, bool spawnEffect)
    {
        if (xmlParentNode == null)
        {
            return;
        }

        UnitData.UnitType newUnitID = UnitData.UnitType.Invalid;
        // The player is looked up through GameController by ID to supply the tint for the spawn
        // effect.
        PlayerController curPlayer = GameController.Instance.GetPlayerForID(playerID);

        int xCoord = 0;
        int yCoord = 0;

        // Each element's text is its "x,y" position and its type attribute names the unit.
        // Elements with bad coordinates are skipped before the type is checked.
        foreach (var unitXML in xmlParentNode.Elements(elementName))
        {
            if (!GetCoordsFromXml(unitXML.Value, out xCoord, out yCoord))
            {
                continue;
            }

            newUnitID = UnitData.UnitTypeParseString(unitXML.Attribute(kAttributeType).Value);

            if (newUnitID != UnitData.UnitType.Invalid)
            {
                var unitCtrl = UnitController.CreateUnit(newUnitID, playerID);
                if (unitCtrl != null)
                {
                    // Initialize and SyncToHex receive the same hex, placing the unit both
                    // logically and visually.
                    unitCtrl.Initialize(HexBoard.GetHex(xCoord, yCoord), playerID);
                    unitCtrl.SyncToHex(HexBoard.GetHex(xCoord, yCoord));
                    // Units start inactive right after creation, so nothing shows them until
                    // something else reactivates them.
                    unitCtrl.gameObject.SetActive(false);

                    if (spawnEffect)
                    {
                        // The effect is created at the unit's position with the owner's faction
                        // and tinted with the owner's color.
                        EffectBase spawnFx = EffectFactory.Create(EffectType.UthukSummon, unitCtrl.transform.position, faction);
                        unitCtrl.AddSpawnEffect(spawnFx, curPlayer.Data.TintColor);
                    }
                }
            }
            else
            {
                DebugBehaviour.Log("Unable to instantiate unit of type: " + unitXML.Attribute(kAttributeType).Value);
            }
        }
    }

    private static bool GetCoordsFromXml(string value, out int xCoord, out int yCoord)
    {
        // Both outputs are -1 whenever false is returned.
        xCoord = -1;
        yCoord = -1;

        if (string.IsNullOrEmpty(value))
        {
            return false;
        }

        // "3,5" gives (3,5). "3" or "3,5,1" split into the wrong number of parts and return false.
        string[] vectorParts = value.Split(',');
        if (vectorParts.Length != 2)
        {
            return false;
        }

        // int.Parse throws on non-numeric parts, so "a,5" raises an exception instead of returning
        // false.
        xCoord = int.Parse(vectorParts[0]);
        yCoord = int.Parse(vectorParts[1]);

        return true;
    }

    #endregion

}
