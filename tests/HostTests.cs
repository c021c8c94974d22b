using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The start (host/): the title scene comes up as the engine player builds it, and typed lines press the
/// menu's buttons.
/// </summary>
[Collection("Engine")]
public class HostTests : GameHostTest
{
	private readonly List<string> _exceptions = new List<string>();
	private readonly List<string> _warnings = new List<string>();

	public HostTests()
	{
		GameHost.Start();
	}

	protected override void OnLogged(LogType type, string message)
	{
		if (type == LogType.Exception)
		{
			_exceptions.Add(message);
		}
		else if (type == LogType.Warning)
		{
			_warnings.Add(message);
		}
	}

	/// <summary>
	/// Runs frames until the condition holds (at most ten seconds of game time, or the frames given).
	/// </summary>
	private static bool RunUntil(Func<bool> condition, int frames = 300)
	{
		for (int i = 0; i < frames && !condition(); i++)
		{
			Engine.Step(1f / 30f);
		}
		return condition();
	}

	private static MainMenuController Menu
	{
		get { return UnityEngine.Object.FindObjectOfType<MainMenuController>(); }
	}

	/// <summary>
	/// The menu has started: its panels are put away and the intro screen waits for a tap.
	/// </summary>
	private static bool IntroShown()
	{
		return Menu != null && Menu.IntroMenu.gameObject.activeInHierarchy && !Menu.PanelMainMenu.gameObject.activeSelf;
	}

	[Fact]
	public void TitleScreenShowsTheMainMenu()
	{
		Assert.True(RunUntil(IntroShown));

		GameHost.Call("MenuUIIntroScreen.OnProceedIntro");

		Assert.True(RunUntil(() => Menu.PanelMainMenu.gameObject.activeInHierarchy));
		Assert.Empty(_exceptions);
	}

	[Fact]
	public void TypedLinesOpenTheStoreAndAPurchaseIsAnsweredUnpaid()
	{
		RunUntil(IntroShown);

		GameHost.Call("MainMenuController.ShowStore");
		RunUntil(() => false);
		Assert.True(Menu.PanelStore.gameObject.activeInHierarchy);

		GameHost.Call("MainMenuController.ShowUthukMissions");
		GameHost.Call("MenuDialogExpansion.BuyExpansion");
		RunUntil(() => false);

		Assert.Contains("ERROR Could not purchase !", _warnings);
		Assert.False(IAPController.UnlockedDLC1);
		Assert.False(IAPManager.Instance.WasIAPPackPurchased(IAPManager.IAPPackID.Locust));
		Assert.False(PlayerPrefs.HasKey("LocustExpansionPurchaseKey"));
		Assert.Empty(_exceptions);
	}

	[Fact]
	public void TheStoreListsTheExpansionAndRestoreAnswersBeforeAPurchaseAnsweredAtOnceUnpaid()
	{
		RunUntil(IntroShown);
		GameHost.Call("MainMenuController.ShowStore");
		RunUntil(() => false, 30);
		MenuStore store = Menu.PanelStore.GetComponent<MenuStore>();
		GameHost.Call("MenuStoreItem.OnClick #1");
		Assert.True(RunUntil(() => store.DialogExpansion.gameObject.activeInHierarchy, 30));

		GameHost.Call("MenuStore.RestorePurchases");
		Assert.True(RunUntil(() => store.RestoreDialog.gameObject.activeSelf, 5));
		GameHost.Call("MenuDialogExpansion.BuyExpansion");
		Assert.True(RunUntil(() => _warnings.Contains("ERROR Could not purchase !"), 5));

		Assert.False(IAPController.UnlockedDLC1);
		Assert.False(PlayerPrefs.HasKey("LocustExpansionPurchaseKey"));
		Assert.Empty(_exceptions);
	}

	[Fact]
	public void EachHelpTopicOpensItsPageInItsTemplateAndTheGuideCloses()
	{
		RunUntil(IntroShown);
		GameHost.Call("MainMenuController.ShowHelp");
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<HelpController>() != null));
		RunUntil(() => false, 5);
		HelpController guide = UnityEngine.Object.FindObjectOfType<HelpController>();
		Dictionary<string, UILabel> pages = new Dictionary<string, UILabel>
		{
			{ "Turn", guide.TemplateText.LblMainText },
			{ "Board", guide.TemplateImageText.LblMain },
			{ "Lore", guide.TemplateLore.LblLoreDescription },
			{ "Units", guide.TemplateUnit.LblUnitStats },
		};
		MonoBehaviour[] templates = { guide.TemplateText, guide.TemplateImageText, guide.TemplateLore, guide.TemplateUnit };

		foreach (KeyValuePair<string, UILabel> page in pages)
		{
			GameHost.Call("HelpTopicButton.OnClick " + page.Key);
			RunUntil(() => false, 2);

			// Its own template shows the page's text, alone.
			Assert.Equal(new[] { page.Value.transform.parent.gameObject }, Array.ConvertAll(Array.FindAll(templates,
				template => template.gameObject.activeSelf), template => template.gameObject));
			Assert.False(string.IsNullOrEmpty(page.Value.text));
		}
		GameHost.Call("HelpController.CloseButton");

		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<HelpController>() == null, 5));
		Assert.Empty(_warnings.FindAll(warning => warning.Contains("help page") || warning.StartsWith("No active")));
		Assert.Empty(_exceptions);
	}

	[Fact]
	public void ASkirmishAgainstTheAIPlaysTwoTurnsOfEachSideAndTheAIPlaysItsBestPlan()
	{
		StartSkirmishAgainstTheAI();

		// Three units, one to each section of the board, on the deployment rows of either side
		// (only the player's own row takes them).
		for (int i = 1; i <= 3; i++)
		{
			GameHost.Call("GameUIDeployUnit.OnClick #" + i);
			RunUntil(() => false, 5);
			GameHost.Call("Interactable.OnClick X:" + (8 * i - 8) + ", Z:0");
			GameHost.Call("Interactable.OnClick X:" + (8 * i - 7) + ", Z:7");
			RunUntil(() => false, 30);
		}
		GameController game = GameController.Instance;
		PlayerController human = game.LocalPlayer;
		Assert.Equal(3, Array.FindAll(UnityEngine.Object.FindObjectsOfType<UnitController>(),
			unit => unit.UnitData.PlayerID == human.Data.ID && unit.CurrentHex != null).Length);
		GameHost.Call("GameUIPhaseArea.OnAdvanceTapped");

		// The computer's command phases: the first as dealt; before the second it gets a lore card
		// that helps its archers (and the lore to pay for it).
		// Each plan is read when its phase ends: the orders are reset once carried out.
		List<Tuple<CommandCardType, int, LoreCardBase>> aiOrders = new List<Tuple<CommandCardType, int, LoreCardBase>>();
		LoreCardBase enchantedArrows = LoreCardFactory.CreateCardFromTypeID(LoreCardID.Daqan_EnchantedArrows);
		game.PhaseBegan += began =>
		{
			if (began is PhaseCommand && game.CurrentPlayer.IsAI && aiOrders.Count == 1)
			{
				game.CurrentPlayer.LoreHand.Remove(game.CurrentPlayer.LoreHand.Cards.FirstOrDefault(card => card != null));
				game.CurrentPlayer.LoreHand.Add(enchantedArrows);
				game.CurrentPlayer.Data.LoreCount = enchantedArrows.Cost;
			}
		};
		game.PhaseEnded += ended =>
		{
			if (ended is PhaseCommand && game.CurrentPlayer.IsAI)
			{
				AIOrders orders = AIBaseLogic.CurrentOrders;
				aiOrders.Add(Tuple.Create(orders.Card.TypeID, orders.OrderCount, orders.LoreOrders == null ? null : orders.LoreOrders.OffensiveCardToPlay));
			}
		};

		// The player's side of each turn, tapped once the phase has settled (and again while it stays).
		int turnsEnded = 0;
		game.PlayerTurnEnd += player => turnsEnded++;
		PhaseBase phase = null;
		int frames = 0;
		Assert.True(RunUntil(() =>
		{
			if (game.CurrentPhase != phase)
			{
				phase = game.CurrentPhase;
				frames = 0;
			}
			if (game.CurrentPlayer == human && ++frames % 150 == 90)
			{
				Play(phase, human);
			}
			return game.IsGameOver || turnsEnded == 4;
		}, 18000));
		Assert.Empty(_exceptions);

		// Each time the best plan found is issued: at the start, a card that orders several units
		// rather than the forfeit; then the lore card with the orders it improves.
		Assert.Equal(2, aiOrders.Count);
		Assert.NotEqual(CommandCardType.CC_Forfeit, aiOrders[0].Item1);
		Assert.True(aiOrders[0].Item2 > 1);
		Assert.Null(aiOrders[0].Item3);
		Assert.Same(enchantedArrows, aiOrders[1].Item3);
	}

	[Fact]
	public void CommittingTheLastCardForfeitsTheCardPickedFromTheHand()
	{
		StartSkirmishAgainstTheAI();
		DeployOneUnit();
		GameHost.Call("GameUIPhaseArea.OnAdvanceTapped");
		GameController game = GameController.Instance;
		PlayerController human = game.LocalPlayer;
		int taps = 0;
		Assert.True(RunUntil(() =>
		{
			if (++taps % 60 == 0)
			{
				GameHost.Call("GameUIPhaseArea.OnAdvanceTapped");
			}
			return game.CurrentPhase is PhaseCommand && game.CurrentPlayer == human;
		}, 1800));
		RunUntil(() => false, 60);

		// The last slot is the forfeit: committing it offers the hand, and the card picked is given up.
		GameHost.Call("GameUICommandBrowser.MovePrev");
		GameHost.Call("GameUICommandBrowser.OnCommitCurrentCard");
		RunUntil(() => false, 30);
		GameUICommandDiscardView[] shown = Array.FindAll(UnityEngine.Object.FindObjectsOfType<GameUICommandDiscardView>(), view => view.gameObject.activeInHierarchy);
		Assert.Equal(human.GetCommandCardHand().Count, shown.Length);
		GameHost.Call("GameUICommandDiscardView.OnClicked #1");
		GameHost.Call("GameUICommandBrowser.OnConfirmDiscard");
		RunUntil(() => false, 30);
		Assert.Empty(_exceptions);
		Assert.True(shown[0].Model.IsForfeited);
		UnitController unit = human.GetAllUnits().First();
		GameHost.Call("Interactable.OnClick " + unit.CurrentHex.name);
		Assert.True(RunUntil(() => unit.IsActivated, 60));
	}

	[Fact]
	public void OverTheLoreHandLimitATapOnAnotherCardWhileTheDiscardPlaysDiscardsNothingMore()
	{
		StartSkirmishAgainstTheAI();
		DeployOneUnit();
		GameController game = GameController.Instance;
		PlayerController human = game.LocalPlayer;
		// A full hand before the player's lore phase, so the card drawn puts it over the limit.
		game.PhaseBegan += began =>
		{
			if (began is PhaseLore && game.CurrentPlayer == human)
			{
				while (human.GetLoreHandQty() < LoreHand.MAX_CARDS_IN_HAND)
				{
					human.AddLoreCardToHand(human.LoreDeck.DrawLoreCard());
				}
			}
		};
		GameHost.Call("GameUIPhaseArea.OnAdvanceTapped");
		int taps = 0;
		Assert.True(RunUntil(() =>
		{
			if (++taps % 60 == 0 && !(game.CurrentPhase is PhaseLore && game.CurrentPlayer == human))
			{
				GameHost.Call("GameUIPhaseArea.OnAdvanceTapped");
			}
			return game.CurrentPhase is PhaseLore && game.CurrentPlayer == human && human.HasTooManyLoreCards;
		}, 1800));
		RunUntil(() => false, 150);

		GameHost.Call("GameUILoreArea.OnCloseWarningDialog");
		RunUntil(() => false, 60);
		GameHost.Call("GameUILoreMiniDialog.OnClick #1");
		RunUntil(() => false, 30);
		GameHost.Call("GameUILoreArea.OnSelectedCardConfirmed");
		RunUntil(() => false, 2);
		GameHost.Call("GameUILoreMiniDialog.OnClick #2");
		GameHost.Call("GameUILoreArea.OnSelectedCardConfirmed");
		RunUntil(() => false, 90);
		Assert.Empty(_exceptions);
		Assert.Equal(LoreHand.MAX_CARDS_IN_HAND, human.GetLoreHandQty());
	}

	[Fact]
	public void AnOffensiveLoreCardIsPlayableInTheAttackPhaseBeforeTheAttacksAreMade()
	{
		StartSkirmishAgainstTheAI();
		DeployOneUnit();
		GameHost.Call("GameUIPhaseArea.OnAdvanceTapped");
		GameController game = GameController.Instance;
		PlayerController human = game.LocalPlayer;
		UnitController unit = human.GetAllUnits().First();
		// Once the unit is ordered, an enemy beside it, so it has an attack to make.
		game.PhaseBegan += began =>
		{
			if (began is PhaseMove && game.CurrentPlayer == human)
			{
				PlayerController computer = game.GetEnemyToPlayer(human);
				UnitController enemy = UnitController.CreateUnit(UnitData.UnitType.Uthuk_BloodHarvester, computer.Data.ID);
				enemy.Initialize(HexBoard.GetNeighborHexes(unit.CurrentHex, 1).First(hex => hex.Data.IsEmpty), computer.Data.ID);
			}
		};
		int frames = 0;
		Assert.True(RunUntil(() =>
		{
			if (game.CurrentPlayer == human && ++frames % 150 == 90)
			{
				Play(game.CurrentPhase, human);
			}
			return game.CurrentPhase is PhaseAttack && game.CurrentPlayer == human;
		}, 3600));

		LoreCardBase swarm = LoreCardFactory.CreateCardFromTypeID(LoreCardID.Uthuk_SummonSwarm);
		human.LoreHand.Add(swarm);
		human.Data.LoreCount = swarm.Cost;
		Assert.False(game.CurrentPhase.IsPhaseDone());
		Assert.True(swarm.CanLoreCardBePlayed());
	}

	/// <summary>
	/// From the title screen to a skirmish against the computer (with a fixed seed, so the computer
	/// deploys the same army), tapped through the mission's title and goal until the army to deploy shows.
	/// </summary>
	private static void StartSkirmishAgainstTheAI()
	{
		RunUntil(IntroShown);
		GameHost.Call("MenuUIIntroScreen.OnProceedIntro");
		Assert.True(RunUntil(() => Menu.PanelMainMenu.gameObject.activeInHierarchy));
		GameHost.Call("MainMenuController.StartSkirmishAI");
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<GameUILobby>() != null));
		GameHost.Call("GameUILobby.OnStart");
		Assert.True(RunUntil(() => GameController.Instance != null));
		PersistentGameObject.Instance.SeedValue = 1;
		int taps = 0;
		Assert.True(RunUntil(() =>
		{
			if (++taps % 30 == 0 && UnityEngine.Object.FindObjectOfType<GameUIStartArea>() != null)
			{
				GameHost.Call("GameUIStartArea.OnClick");
			}
			return UnityEngine.Object.FindObjectOfType<GameUIDeployUnit>() != null;
		}, 900));
	}

	/// <summary>
	/// The first unit of the army placed on the middle of the player's deployment row (only the player's
	/// own row takes it).
	/// </summary>
	private static void DeployOneUnit()
	{
		GameHost.Call("GameUIDeployUnit.OnClick #1");
		RunUntil(() => false, 5);
		GameHost.Call("Interactable.OnClick X:8, Z:0");
		GameHost.Call("Interactable.OnClick X:9, Z:7");
		RunUntil(() => false, 30);
	}

	/// <summary>
	/// What a player taps in a phase: a command card and their units to order, then the advance
	/// button (and the warning's confirm, when orders or moves are left).
	/// </summary>
	private static void Play(PhaseBase phase, PlayerController human)
	{
		if (phase is PhaseCommand)
		{
			// The card shown first was played last turn: the next one.
			GameHost.Call("GameUICommandBrowser.MoveNext");
			GameHost.Call("GameUICommandBrowser.OnCommitCurrentCard");
			RunUntil(() => false, 30);
			foreach (UnitController unit in human.GetAllUnits())
			{
				GameHost.Call("Interactable.OnClick " + unit.name);
				RunUntil(() => false, 20);
			}
		}
		GameHost.Call("GameUIPhaseArea.OnAdvanceTapped");
		RunUntil(() => false, 10);
		GameHost.Call("GameUIPhaseArea.OnSkipConfirmTapped");
	}
}
