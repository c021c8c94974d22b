using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unit and mission unlocks earned in the campaign and kept between runs in PlayerPrefs. Unit
/// unlocks widen the skirmish roster; unlocked missions can be replayed from the mission menu.
/// Every read goes to PlayerPrefs, so what is read is always what the next run will find.
/// Purchases are not held here: IAPController owns those.
/// </summary>
public static class GameUnlocks
{
	#region Nested Types

	/// <summary>
	/// One bit per unit that has to be unlocked before it joins the skirmish roster.
	/// </summary>
	[Flags]
	public enum UnitUnlockFlags
	{
		Kellaran	= 1 << 0,
		Baron		= 1 << 1,
		Bandits		= 1 << 2,
		Ironbound	= 1 << 3,
		Battlemage	= 1 << 4,
		Ravos		= 1 << 5,
		Malaana		= 1 << 6,
		DoomBringer	= 1 << 7,
		Grotesque	= 1 << 8,
	}

	/// <summary>
	/// A player's unit unlocks as a value: the lobby keeps one per player, sends its flags to the
	/// other side and builds the skirmish roster from it. The default value unlocks nothing, which
	/// is what an AI or a remote player without a packet gets.
	/// </summary>
	public struct UnitUnlockPacket
	{
		private UnitUnlockFlags _unlockFlags;

		public UnitUnlockPacket(UnitUnlockFlags unlockFlags)
		{
			_unlockFlags = unlockFlags;
		}

		public UnitUnlockFlags UnlockFlags { get { return _unlockFlags; } }

		public bool UnlockedKellaran { get { return IsUnlocked(UnitUnlockFlags.Kellaran); } }
		public bool UnlockedBaron { get { return IsUnlocked(UnitUnlockFlags.Baron); } }
		public bool UnlockedBandits { get { return IsUnlocked(UnitUnlockFlags.Bandits); } }
		public bool UnlockedIronbound { get { return IsUnlocked(UnitUnlockFlags.Ironbound); } }
		public bool UnlockedBattlemage { get { return IsUnlocked(UnitUnlockFlags.Battlemage); } }
		public bool UnlockedRavos { get { return IsUnlocked(UnitUnlockFlags.Ravos); } }
		public bool UnlockedMalaana { get { return IsUnlocked(UnitUnlockFlags.Malaana); } }
		public bool UnlockedDoomBringer { get { return IsUnlocked(UnitUnlockFlags.DoomBringer); } }
		public bool UnlockedGrotesque { get { return IsUnlocked(UnitUnlockFlags.Grotesque); } }

		private bool IsUnlocked(UnitUnlockFlags flag)
		{
			return (_unlockFlags & flag) != 0;
		}

		public override string ToString()
		{
			return _unlockFlags.ToString();
		}
	}

	#endregion

	#region Fields

	private const string kKeyUnitUnlocks = "GameUnlocks_Units";
	private const string kKeyUnlockedMissions = "GameUnlocks_Missions";
	private const char kMissionSeparator = ',';

	#endregion

	#region Unit Unlocks

	public static bool UnlockKellaran
	{
		get { return IsUnitUnlocked(UnitUnlockFlags.Kellaran); }
		set { SetUnitUnlocked(UnitUnlockFlags.Kellaran, value); }
	}

	public static bool UnlockBaron
	{
		get { return IsUnitUnlocked(UnitUnlockFlags.Baron); }
		set { SetUnitUnlocked(UnitUnlockFlags.Baron, value); }
	}

	public static bool UnlockBandits
	{
		get { return IsUnitUnlocked(UnitUnlockFlags.Bandits); }
		set { SetUnitUnlocked(UnitUnlockFlags.Bandits, value); }
	}

	public static bool UnlockIronbound
	{
		get { return IsUnitUnlocked(UnitUnlockFlags.Ironbound); }
		set { SetUnitUnlocked(UnitUnlockFlags.Ironbound, value); }
	}

	public static bool UnlockRavos
	{
		get { return IsUnitUnlocked(UnitUnlockFlags.Ravos); }
		set { SetUnitUnlocked(UnitUnlockFlags.Ravos, value); }
	}

	public static bool UnlockMalaana
	{
		get { return IsUnitUnlocked(UnitUnlockFlags.Malaana); }
		set { SetUnitUnlocked(UnitUnlockFlags.Malaana, value); }
	}

	public static bool UnlockDoomBringer
	{
		get { return IsUnitUnlocked(UnitUnlockFlags.DoomBringer); }
		set { SetUnitUnlocked(UnitUnlockFlags.DoomBringer, value); }
	}

	/// <summary>
	/// The local player's unit unlocks, as sent to the lobby.
	/// </summary>
	public static UnitUnlockPacket GetUnitUnlockPacket()
	{
		return new UnitUnlockPacket(GetUnitFlags());
	}

	#endregion

	#region Mission Unlocks

	/// <summary>
	/// Adds the mission to the unlocked list; a mission already in it is not added twice.
	/// </summary>
	public static void AddUnlockedMission(Mission.TypeID missionId)
	{
		List<Mission.TypeID> missions = LoadMissions();
		if (missions.Contains(missionId))
		{
			return;
		}

		missions.Add(missionId);
		SaveMissions(missions);
	}

	/// <summary>
	/// Returns a new list of the unlocked missions that pass the filter, in the order unlocked.
	/// </summary>
	public static List<Mission.TypeID> GetUnlockedMissions(Predicate<Mission.TypeID> filter)
	{
		return LoadMissions().FindAll(filter);
	}

	#endregion

	#region Setup and Debug

	/// <summary>
	/// Writes an empty unlock record the first time the game runs on this device; once the record
	/// exists this does nothing.
	/// </summary>
	public static void InitializeIfNeeded()
	{
		if (PlayerPrefs.HasKey(kKeyUnitUnlocks))
		{
			return;
		}

		PlayerPrefs.SetInt(kKeyUnitUnlocks, 0);
		SaveMissions(new List<Mission.TypeID>());
	}

	/// <summary>
	/// Locks every unit and mission again.
	/// </summary>
	public static void DebugResetUnlocks()
	{
		DebugBehaviour.Log("Resetting all unit and mission unlocks");
		PlayerPrefs.SetInt(kKeyUnitUnlocks, 0);
		SaveMissions(new List<Mission.TypeID>());
	}

	/// <summary>
	/// Unlocks every unit and every campaign mission of the base game and the expansion. Playing
	/// the expansion still needs its purchase; that is not touched here.
	/// </summary>
	public static void DebugUnlockAll()
	{
		DebugBehaviour.Log("Unlocking all units and missions");
		UnitUnlockFlags allUnits = 0;
		foreach (UnitUnlockFlags flag in Enum.GetValues(typeof(UnitUnlockFlags)))
		{
			allUnits |= flag;
		}
		PlayerPrefs.SetInt(kKeyUnitUnlocks, (int)allUnits);

		List<Mission.TypeID> missions = Mission.GetAllCampaignMissions();
		missions.AddRange(Mission.GetAllExpansion1Missions());
		SaveMissions(missions);
	}

	#endregion

	#region Storage

	private static UnitUnlockFlags GetUnitFlags()
	{
		return (UnitUnlockFlags)PlayerPrefs.GetInt(kKeyUnitUnlocks, 0);
	}

	private static bool IsUnitUnlocked(UnitUnlockFlags flag)
	{
		return (GetUnitFlags() & flag) != 0;
	}

	private static void SetUnitUnlocked(UnitUnlockFlags flag, bool isUnlocked)
	{
		UnitUnlockFlags flags = isUnlocked ? GetUnitFlags() | flag : GetUnitFlags() & ~flag;
		PlayerPrefs.SetInt(kKeyUnitUnlocks, (int)flags);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Missions are stored by name, comma separated; a name that is no longer a mission is skipped.
	/// </summary>
	private static List<Mission.TypeID> LoadMissions()
	{
		List<Mission.TypeID> missions = new List<Mission.TypeID>();
		string stored = PlayerPrefs.GetString(kKeyUnlockedMissions, string.Empty);
		foreach (string missionName in stored.Split(new char[] { kMissionSeparator }, StringSplitOptions.RemoveEmptyEntries))
		{
			if (Enum.IsDefined(typeof(Mission.TypeID), missionName))
			{
				missions.Add((Mission.TypeID)Enum.Parse(typeof(Mission.TypeID), missionName));
			}
		}
		return missions;
	}

	private static void SaveMissions(List<Mission.TypeID> missions)
	{
		string[] missionNames = missions.ConvertAll(mission => mission.ToString()).ToArray();
		PlayerPrefs.SetString(kKeyUnlockedMissions, string.Join(kMissionSeparator.ToString(), missionNames));
		PlayerPrefs.Save();
	}

	#endregion
}
