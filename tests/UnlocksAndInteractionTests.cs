using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Unlocks earned in one run must be there in the next: each test writes through GameUnlocks, starts
/// the engine over on the same save folder, and reads back.
/// </summary>
[Collection("Engine")]
public class GameUnlocksTests : IDisposable
{
	private readonly string _saveFolder = Path.Combine(Path.GetTempPath(), "unlocks-" + Guid.NewGuid().ToString("N"));

	public GameUnlocksTests()
	{
		StartNewRun();
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(_saveFolder))
		{
			Directory.Delete(_saveFolder, true);
		}
	}

	/// <summary>
	/// A new run: the engine's memory (PlayerPrefs included) starts over, the save folder stays.
	/// </summary>
	private void StartNewRun()
	{
		Engine.Reset();
		Engine.PersistentDataPath = _saveFolder;
		GameUnlocks.InitializeIfNeeded();
	}

	private static string[] SkirmishRoster(Faction faction, GameUnlocks.UnitUnlockPacket unlocks)
	{
		XElement player = new XElement("Player");
		Mission.XElementAddAllStandardDeploymentUnitsForFaction(player, faction, unlocks);
		return player.Descendants().Select(unit => (string)unit.Attribute("type")).Where(type => type != null).ToArray();
	}

	[Fact]
	public void UnitAndMissionUnlocksAreKeptBetweenRuns()
	{
		GameUnlocks.UnlockBaron = true;
		GameUnlocks.UnlockRavos = true;
		GameUnlocks.AddUnlockedMission(Mission.TypeID.Campaign3);
		GameUnlocks.AddUnlockedMission(Mission.TypeID.U1);
		GameUnlocks.AddUnlockedMission(Mission.TypeID.Campaign3);

		StartNewRun();

		GameUnlocks.UnitUnlockPacket unlocks = GameUnlocks.GetUnitUnlockPacket();
		Assert.True(unlocks.UnlockedBaron);
		Assert.True(unlocks.UnlockedRavos);
		Assert.False(unlocks.UnlockedKellaran);
		Assert.False(GameUnlocks.UnlockBandits);
		Assert.Equal(new[] { Mission.TypeID.Campaign3 }, GameUnlocks.GetUnlockedMissions(id => !Mission.IsExpansion1CampaignMission(id)));
		Assert.Equal(new[] { Mission.TypeID.U1 }, GameUnlocks.GetUnlockedMissions(Mission.IsExpansion1CampaignMission));

		// The unlocked baron joins the skirmish roster; a player without a packet (the AI) gets none.
		Assert.Contains("Daqan_Baron", SkirmishRoster(Faction.Daqan, unlocks));
		Assert.DoesNotContain("Daqan_Baron", SkirmishRoster(Faction.Daqan, new GameUnlocks.UnitUnlockPacket()));
	}

	[Fact]
	public void DebugUnlockAllAndResetAreKeptBetweenRuns()
	{
		GameUnlocks.DebugUnlockAll();
		StartNewRun();

		GameUnlocks.UnitUnlockPacket unlocks = GameUnlocks.GetUnitUnlockPacket();
		Assert.True(unlocks.UnlockedKellaran && unlocks.UnlockedBandits && unlocks.UnlockedBattlemage && unlocks.UnlockedGrotesque && unlocks.UnlockedDoomBringer);
		List<Mission.TypeID> allMissions = Mission.GetAllCampaignMissions().Concat(Mission.GetAllExpansion1Missions()).ToList();
		Assert.Equal(allMissions, GameUnlocks.GetUnlockedMissions(id => true));

		GameUnlocks.DebugResetUnlocks();
		StartNewRun();

		Assert.Equal((GameUnlocks.UnitUnlockFlags)0, GameUnlocks.GetUnitUnlockPacket().UnlockFlags);
		Assert.Empty(GameUnlocks.GetUnlockedMissions(id => true));
	}
}

/// <summary>
/// A tap on the battlefield reaches the current phase's handlers through the InteractionManager.
/// </summary>
[Collection("Engine")]
public class InteractionTests : IDisposable
{
	/// <summary>
	/// A phase that records what it is told, hooked to the manager the way PhaseBase.RegisterEvents
	/// hooks a phase.
	/// </summary>
	private class RecordingPhase : PhaseBase
	{
		public readonly List<object> Selections = new List<object>();

		public void Listen(InteractionManager manager)
		{
			manager.SelectedHex += OnSelectedHex;
			manager.SelectedUnit += OnSelectedUnit;
			manager.SelectedNothing += OnSelectNothing;
		}

		protected override void AIBeginPhase() { }
		protected override void OnSelectedHex(HexController hex) { Selections.Add(hex); }
		protected override void OnSelectedUnit(UnitController unit) { Selections.Add(unit); }
		protected override void OnSelectNothing() { Selections.Add("nothing"); }
	}

	private readonly InteractionManager _manager;
	private readonly RecordingPhase _phase;

	public InteractionTests()
	{
		Engine.Reset();
		_manager = new GameObject("InteractionManager").AddComponent<InteractionManager>();
		_phase = new GameObject("Phase").AddComponent<RecordingPhase>();
		_phase.Listen(InteractionManager.Instance);
	}

	public void Dispose()
	{
		Engine.Reset();
	}

	[Fact]
	public void TapOnUnitOrGroundReachesThePhase()
	{
		UnitController unit = new GameObject("Unit").AddComponent<UnitController>();
		Interactable ground = new GameObject("Ground").AddComponent<Interactable>();

		// NGUI's camera sends OnClick to the tapped object.
		unit.GetComponent<Interactable>().OnClick();
		ground.OnClick();

		Assert.Equal(new object[] { unit, "nothing" }, _phase.Selections);
	}

	[Fact]
	public void TapsAreDroppedWhileInputIsDisabled()
	{
		UnitController unit = new GameObject("Unit").AddComponent<UnitController>();
		List<bool> inputChanges = new List<bool>();
		_manager.InputAllowedChanged += inputChanges.Add;

		_manager.SetInputEnabled(false);
		unit.GetComponent<Interactable>().OnClick();
		_manager.SetInputEnabled(true);
		unit.GetComponent<Interactable>().OnClick();

		Assert.Equal(new object[] { unit }, _phase.Selections);
		Assert.Equal(new[] { false, true }, inputChanges);
	}
}
