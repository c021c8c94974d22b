using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The mission files' win conditions end a battle with their own result: each mission is played
/// from its file as pass and play between two players who only end their phases, with units placed
/// on the goal hexes (the file's Units) or the goal units killed, until the game is over.
/// </summary>
[Collection("Engine")]
public class MissionDataTests : GameHostTest
{
	private string _result;

	public MissionDataTests()
	{
		GameHost.Start();
		Run(30);
	}

	protected override void OnLogged(LogType type, string message)
	{
		if (message.StartsWith("Game over: "))
		{
			_result = message;
		}
	}

	private static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Engine.Step(1f / 30f);
		}
	}

	private static bool RunUntil(Func<bool> condition, int frames)
	{
		for (int i = 0; i < frames && !condition(); i++)
		{
			Engine.Step(1f / 30f);
		}
		return condition();
	}

	/// <summary>
	/// Loads the mission's file with both players at this device, each deploying one unit; the
	/// battle then waits at its first lore phase.
	/// </summary>
	private static GameController Start(Mission.TypeID mission)
	{
		XElement xml = Mission.LoadMissionXML(mission);
		Mission.XElementAddPassAndPlay(xml, true);
		foreach (XElement player in xml.Elements("Player"))
		{
			player.SetElementValue("Controller", "Human");
			if (player.Element("Faction") == null)
			{
				// A skirmish's file: what the lobby adds.
				Faction faction = player.Attribute("id").Value == "0" ? Faction.Daqan : Faction.Uthuk;
				Mission.XElementAddPlayerFaction(player, faction);
				Mission.XElementAddPlayerDeploymentLimit(player, 20);
				Mission.XElementAddAllStandardDeploymentUnitsForFaction(player, faction, GameUnlocks.GetUnitUnlockPacket());
			}
		}
		PersistentGameObject.Instance.ActiveMission = mission;
		PersistentGameObject.Instance.CustomMissionXML = xml;
		LevelLoader.Instance.LoadMap(new CustomMission(xml).MapScene);
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<GameUIStartArea>() != null, 900));
		Assert.True(RunUntil(() =>
		{
			GameHost.Call("GameUIStartArea.OnClick");
			Run(30);
			return UnityEngine.Object.FindObjectOfType<GameUIDeployUnit>() != null;
		}, 900));
		// One unit for each player, on a free hex of its deployment rows, then the showcase and the start.
		for (int id = 0; id < 2; id++)
		{
			HexController free = HexBoard.GetAllHexes().First(hex => hex != null && hex.Data.IsEmpty && hex.GetComponent<MissionHexDeployable>() != null
				&& hex.GetComponent<MissionHexDeployable>().PlayerID == id);
			GameHost.Call("GameUIDeployUnit.OnClick #1");
			Run(5);
			GameHost.Call("Interactable.OnClick " + free.name);
			Run(20);
			GameHost.Call("GameUIPhaseArea.OnAdvanceTapped");
			Run(120);
		}
		GameHost.Call("GameUIPhaseArea.OnAdvanceTapped");
		GameController game = GameController.Instance;
		Assert.True(RunUntil(() => game.CurrentPhase is PhaseLore, 900));
		return game;
	}

	/// <summary>
	/// Both players end each phase (ordering their units with the current command card) until the
	/// game is over; the result dialog's game result, as GameController logs it.
	/// </summary>
	private string PlayUntilOver(GameController game)
	{
		for (int i = 0; i < 20000 && _result == null; i++)
		{
			Engine.Step(1f / 30f);
			if (i % 90 != 45)
			{
				continue;
			}
			if (game.CurrentPhase is PhaseCommand)
			{
				// Every other try, the next card (the first orders the right section's units only).
				if (i % 180 == 135)
				{
					GameHost.Call("GameUICommandBrowser.MoveNext");
				}
				GameHost.Call("GameUICommandBrowser.OnCommitCurrentCard");
				Run(30);
				foreach (UnitController unit in game.CurrentPlayer.GetAllUnits())
				{
					GameHost.Call("Interactable.OnClick " + unit.CurrentHex.name);
					Run(20);
				}
			}
			GameHost.Call(game.CurrentPhase is PhaseEndTurn ? "GameUINewPlayerDialog.OnSkipDialog" : "GameUIPhaseArea.OnAdvanceTapped");
			Run(10);
			GameHost.Call("GameUIPhaseArea.OnSkipConfirmTapped");
		}
		return _result;
	}

	[Theory]
	[InlineData(Mission.TypeID.Campaign2A, 0)]	// DefendHexes
	[InlineData(Mission.TypeID.Campaign2B, 1)]	// HexRushDefense
	[InlineData(Mission.TypeID.Campaign4A, 0)]	// CaravanDefense
	[InlineData(Mission.TypeID.Campaign4B, 0)]	// FarmlandsDefense
	[InlineData(Mission.TypeID.Campaign5, 0)]	// HoldTheLineDefense
	[InlineData(Mission.TypeID.Campaign6, 0)]	// AssassinationDefense
	public void HoldingOutWinsAtTheRoundLimit(Mission.TypeID id, int winner)
	{
		GameController game = Start(id);

		Assert.Contains("WinningPlayerID=" + winner + ", Result=GameOver_Round_Limit_Exceeded", PlayUntilOver(game));
	}

	[Theory]
	[InlineData(Mission.TypeID.Campaign2A, 1, "GameOver_Buildings_Destroyed", "5,1", "11,1")]	// DestroyHexes
	[InlineData(Mission.TypeID.Campaign5, 1, "GameOver_Hold_The_Line", "0,0", "2,0")]	// HoldTheLineOffense
	[InlineData(Mission.TypeID.Campaign7A, 1, "GameOver_Units_Eliminated", "8,4", "14,4")]	// VictoryPoint (no result of its own)
	[InlineData(Mission.TypeID.Campaign3, 0, "GameOver_Arcane_Limit_Reached", "16,2", "20,2")]	// ArcaneLore
	[InlineData(Mission.TypeID.Campaign2B, 0, "GameOver_Hex_Rush", "16,2", "20,2")]	// HexRush
	[InlineData(Mission.TypeID.Campaign7A, 0, "GameOver_Building_Search", "16,2", "20,2")]	// BuildingSearch
	[InlineData(Mission.TypeID.Campaign7B, 0, "GameOver_Stronghold_Destroyed", "18,4")]	// Stronghold
	public void HoldingTheGoalHexesScoresTheWin(Mission.TypeID id, int scorer, string result, params string[] hexes)
	{
		GameController game = Start(id);
		foreach (string[] xz in hexes.Select(hex => hex.Split(',')))
		{
			UnitController unit = UnitController.CreateUnit(scorer == 0 ? UnitData.UnitType.Daqan_CitadelGuard : UnitData.UnitType.Uthuk_BloodHarvester, scorer);
			unit.Initialize(HexBoard.GetHex(int.Parse(xz[0]), int.Parse(xz[1])), scorer);
		}

		Assert.Contains("WinningPlayerID=" + scorer + ", Result=" + result, PlayUntilOver(game));
		Assert.True(game.GetPlayerForID(scorer).Data.Score >= 1);
	}

	[Theory]
	[InlineData(Mission.TypeID.Campaign6, 1, "GameOver_Assassination", "Daqan_Baron")]	// Assassination
	[InlineData(Mission.TypeID.Campaign4A, 1, "GameOver_Caravan", "Daqan_Caravan")]	// CaravanOffense
	[InlineData(Mission.TypeID.Campaign4B, 1, "GameOver_Farmlands_Offense", "Daqan_Livestock")]	// FarmlandsOffense
	[InlineData(Mission.TypeID.Skirmish4, 0, "GameOver_Deathmatch_Gold", "Uthuk_")]	// DeathmatchGold
	public void KillingTheGoalUnitsWins(Mission.TypeID id, int winner, string result, string goalUnits)
	{
		GameController game = Start(id);
		foreach (UnitController unit in UnitManager.FindUnits(unit => unit.UnitData.UnitID.ToString().StartsWith(goalUnits)))
		{
			PersistentGameObject.Instance.StartCoroutine(DamageLogic.CoroutineDamageOutOfCombat(unit, -unit.UnitData.CurrentHP));
		}

		Assert.Contains("WinningPlayerID=" + winner + ", Result=" + result, PlayUntilOver(game));
	}
}
