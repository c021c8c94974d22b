using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The later campaign missions and the expansion's (their data under Resources/Data) played from the title
/// scene as a replay is (the mission set as active, its map loaded): each win condition family ends the
/// battle with its own result.
/// </summary>
[Collection("Engine")]
public class MissionDataLateTests : GameHostTest
{
	private string _gameOver;
	private string _exception;

	public MissionDataLateTests()
	{
		GameHost.Start();
		Run(60);
	}

	protected override void OnLogged(LogType type, string message)
	{
		if (type == LogType.Exception)
		{
			_exception = _exception ?? message;
		}
		else if (message.StartsWith("Game over: "))
		{
			_gameOver = message;
		}
	}

	private static bool Run(int frames, Func<bool> until = null)
	{
		for (int i = 0; i < frames && (until == null || !until()); i++)
		{
			Engine.Step(1f / 30f);
		}
		return until == null || until();
	}

	private static void Tap(string line, int frames = 20)
	{
		GameHost.Call(line);
		Run(frames);
	}

	private static void Hex(int x, int z, int frames = 20)
	{
		Tap("Interactable.OnClick X:" + x + ", Z:" + z, frames);
	}

	/// <summary>
	/// Loads the mission, deploys the units given ("button x z"), then plays the player's turns: the
	/// command phase orders the units the filter names, trying the cards in turn; <paramref name="move"/>
	/// taps in the move phase; every phase then ends. Returns the logged result.
	/// </summary>
	private string Play(Mission.TypeID id, Func<UnitController, bool> order, Action move, params string[] deploy)
	{
		_gameOver = null;
		PersistentGameObject.Instance.ActiveMission = id;
		LevelLoader.Instance.LoadMap(new Mission(id).MapScene);
		int frame = 0;
		Assert.True(Run(2000, () =>
		{
			if (++frame % 30 == 0)
			{
				GameHost.Call("GameUIStartArea.OnClick");
			}
			return UnityEngine.Object.FindObjectOfType<GameUIDeployUnit>() != null;
		}));
		foreach (string[] unit in deploy.Select(d => d.Split(' ')))
		{
			Tap("GameUIDeployUnit.OnClick #" + unit[0], 5);
			Hex(int.Parse(unit[1]), int.Parse(unit[2]), 30);
		}
		Tap("GameUIPhaseArea.OnAdvanceTapped", 60);
		Tap("GameUIPhaseArea.OnAdvanceTapped");

		GameController game = GameController.Instance;
		PlayerController human = game.LocalPlayer;
		PhaseBase phase = null;
		frame = 0;
		Run(30000, () =>
		{
			if (game.CurrentPhase != phase)
			{
				phase = game.CurrentPhase;
				frame = 0;
			}
			if (_gameOver == null && game.CurrentPlayer == human && ++frame % 150 == 90)
			{
				if (phase is PhaseCommand)
				{
					Tap("GameUICommandBrowser.OnCommitCurrentCard", 30);
					foreach (UnitController unit in human.GetAllUnits().Where(order))
					{
						Hex(unit.CurrentHex.Data.CoordinateX, unit.CurrentHex.Data.CoordinateZ);
					}
				}
				else if (phase is PhaseMove && move != null)
				{
					move();
				}
				else if (phase is PhaseLore && frame > 150)
				{
					// Over the lore hand's limit: discard the first card.
					Tap("GameUILoreArea.OnCloseWarningDialog", 60);
					Tap("GameUILoreMiniDialog.OnClick #1", 30);
					Tap("GameUILoreArea.OnSelectedCardConfirmed", 60);
				}
				Tap("GameUIPhaseArea.OnAdvanceTapped", 10);
				Tap("GameUIPhaseArea.OnSkipConfirmTapped", 30);
				if (phase is PhaseCommand && game.CurrentPhase == phase)
				{
					Tap("GameUICommandBrowser.MoveNext");
				}
			}
			return _gameOver != null;
		});
		Assert.Null(_exception);
		return _gameOver;
	}

	private static void Move(int x, int z, int toX, int toZ)
	{
		Hex(x, z);
		Hex(toX, toZ);
		Hex(toX, toZ, 120);
	}

	[Fact]
	public void HoldingOutForTheRoundLimitWins()
	{
		// 8ADefense: the Bandit King, moved by the computer, lives through the rounds.
		Assert.Contains("WinningPlayerID=0, Result=GameOver_Round_Limit_Exceeded", Play(Mission.TypeID.Campaign8A, unit => true, null, "1 2 0", "2 20 0"));
	}

	[Fact]
	public void TheBaronOnTheBoardAtFullHealthEndsTheEscort()
	{
		Assert.Contains("WinningPlayerID=0, Result=GameOver_Escort_Baron", Play(Mission.TypeID.Campaign9, unit => true, null, "1 2 0"));
	}

	[Fact]
	public void PeasantsReachingTheEdgeOrKilledProtectThePeople()
	{
		Func<UnitController, bool> peasants = unit => unit.UnitData.UnitID == UnitData.UnitType.Daqan_Peasant;
		Assert.Contains("WinningPlayerID=0, Result=GameOver_Protect_The_People", Play(Mission.TypeID.Campaign10A, peasants, () =>
		{
			Move(5, 1, 4, 0);
			Move(7, 1, 6, 0);
			Move(9, 1, 8, 0);
		}, "1 20 0"));
	}

	[Fact]
	public void KillingTheMarkedUnitsWins()
	{
		// 12AOffense: the Blood Sister and her two guards, the opponent's units; 10AOffense: two of the peasants.
		Assert.Contains("WinningPlayerID=0, Result=GameOver_Assassination", Play(Mission.TypeID.Campaign12A, unit => true,
			() => Kill(unit => unit.UnitData.PlayerID == 1, 3), "1 2 0"));
		Assert.Contains("WinningPlayerID=1, Result=GameOver_Protect_The_People", Play(Mission.TypeID.Campaign10A, unit => true,
			() => Kill(unit => unit.UnitData.UnitID == UnitData.UnitType.Daqan_Peasant, 2), "1 20 0"));
	}

	[Fact]
	public void TheComputerLeftWithOnlyTheUnitItsWinConditionMovesPlaysOn()
	{
		// 8BOffense: Ravos, activated by his win condition, is all the computer has left, so no card
		// can order a unit; its turns still pass until the player has held out.
		Assert.Contains("Game over: ", Play(Mission.TypeID.Campaign8B, unit => true,
			() => Kill(unit => unit.UnitData.PlayerID == 1 && unit.UnitData.UnitID != UnitData.UnitType.Uthuk_Ravos, 20), "1 2 0"));
	}

	[Fact]
	public void WinningTheLastMissionEndsTheCampaign()
	{
		CampaignData campaign = PersistentGameObject.Instance.gameObject.AddComponent<CampaignData>();
		campaign.ResetCampaign();
		campaign.Save(MainMenuController.kCampaignSlotName);
		Assert.Contains("WinningPlayerID=0", Play(Mission.TypeID.Campaign12B, unit => true, null, "1 2 0"));

		// The victory cutscene, then the main menu, which closes the finished campaign.
		Tap("GameUIResultDialog.OnContinueTapped");
		Assert.True(Run(1500, () => !CampaignData.DoesCampaignSlotExist(MainMenuController.kCampaignSlotName)));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<MainMenuController>());
	}

	private static void Kill(Predicate<UnitController> which, int count)
	{
		foreach (UnitController unit in (UnitManager.FindUnits(which) ?? new HashSet<UnitController>()).Take(count).ToList())
		{
			unit.Kill();
		}
	}
}
