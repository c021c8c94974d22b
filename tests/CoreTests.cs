/*
 * Checks GameController's turn and phase flow and a player's lore hand by calling them directly,
 * with no frames run. Each test builds fresh objects after Engine.Reset in its constructor, and
 * resets again in Dispose so the next test starts clean. The flow tests record phase hooks and
 * controller events into the static Log and compare the whole sequence. The lore tests count
 * LoreHandChanged events and read the hand slot by slot. Both classes share the "Engine" xUnit
 * collection, so they never run in parallel with each other over the engine's static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The battle's turn and phase flow through GameController: the turn passes, rounds are counted,
/// and the turn and phase events come in order.
/// </summary>
[Collection("Engine")]
public class GameControllerFlowTests : IDisposable
{
	/// <summary>
	/// What the phases and the GameController's events report, in order.
	/// </summary>
	public static readonly List<string> Log = new List<string>();

	/// <summary>
	/// Test phases: they report their begin and end and leave the UI alone.
	/// </summary>
	public abstract class RecordingPhase : PhaseBase
	{
		public override void BeginPhase()
		{
			// Records which phase the controller reports while BeginPhase runs; the expected logs
			// show that CurrentPhase already points at the new phase by then.
			Log.Add("begin " + GetType().Name + " current " + GameController.Instance.CurrentPhase.GetType().Name);
		}

		public override void EndPhase()
		{
			Log.Add("end " + GetType().Name);
		}

		protected override void AIBeginPhase()
		{
		}
	}

	public class FirstPhase : RecordingPhase { }

	public class SecondPhase : RecordingPhase { }

	/// <summary>
	/// Finishes at once: asks for the next phase while it begins.
	/// </summary>
	public class InstantPhase : RecordingPhase
	{
		public override void BeginPhase()
		{
			base.BeginPhase();
			// Requests the next phase from inside BeginPhase. The expected log requires this
			// request to wait until "began InstantPhase" has been raised.
			GameController.Instance.TransitionToPhase<SecondPhase>();
		}
	}

	public GameControllerFlowTests()
	{
		Engine.Reset();
		// Log is static and shared by every test in the class, so it must be emptied before each
		// one.
		Log.Clear();
	}

	public void Dispose()
	{
		Engine.Reset();
	}

	private static GameController StartBattle(XElement customMission)
	{
		PersistentGameObject persistent = new GameObject("Persistent").AddComponent<PersistentGameObject>();
		persistent.ActiveMission = Mission.TypeID.Skirmish1;
		persistent.CustomMissionXML = customMission;

		GameController controller = new GameObject("GameController").AddComponent<GameController>();
		// Each handler appends to Log, so the event order can be compared against the phases' own
		// entries.
		controller.PlayerTurnBegin += player => Log.Add("turn begin " + player.Data.ID);
		controller.PlayerTurnEnd += player => Log.Add("turn end " + player.Data.ID);
		controller.PhaseBegan += phase => Log.Add("began " + phase.GetType().Name);
		controller.PhaseEnded += phase => Log.Add("ended " + phase.GetType().Name);
		return controller;
	}

	[Fact]
	public void TurnPassesToTheOtherPlayerAndRoundsEndWithTheSecond()
	{
		GameController controller = StartBattle(null);
		PlayerController player0 = controller.GetPlayerForID(0);
		PlayerController player1 = controller.GetPlayerForID(1);
		Assert.Same(player0, controller.CurrentPlayer);
		Assert.Same(player1, controller.GetNextPlayer());
		Assert.True(player0.IsStartingPlayer);

		// Set before player 1's turn starts, so the later assertion proves that taking the turn
		// clears this flag.
		player1.Data.PlayedDefensiveLoreCardThisTurn = true;
		// EndTurn does not advance TurnCount; the test counts turns itself. Only RoundCount moves
		// on its own: it stays 0 after player 0 ends and becomes 1 once player 1 ends.
		controller.TurnCount++;
		controller.EndTurn();

		Assert.Same(player1, controller.CurrentPlayer);
		Assert.Same(player0, controller.GetNextPlayer());
		Assert.False(player1.Data.PlayedDefensiveLoreCardThisTurn);
		Assert.Equal(1, controller.TurnCount);
		Assert.Equal(0, controller.RoundCount);

		controller.TurnCount++;
		controller.EndTurn();

		Assert.Same(player0, controller.CurrentPlayer);
		Assert.Equal(2, controller.TurnCount);
		Assert.Equal(1, controller.RoundCount);
		Assert.Equal(new[] { "turn end 0", "turn begin 1", "turn end 1", "turn begin 0" }, Log);
	}

	[Fact]
	public void InPassAndPlayTheLocalPlayerIsWhoeverTakesTheTurn()
	{
		XElement mission = Mission.LoadMissionXML(Mission.TypeID.Skirmish1);
		// In pass-and-play, LocalPlayer follows the turn, so after one EndTurn it is player 1 and
		// player 0 becomes the enemy.
		Mission.XElementAddPassAndPlay(mission, true);
		GameController controller = StartBattle(mission);
		Assert.True(controller.IsCustomGame);

		controller.EndTurn();

		PlayerController player1 = controller.GetPlayerForID(1);
		Assert.Same(player1, controller.LocalPlayer);
		Assert.True(controller.IsCurrentPlayerLocalPlayer);
		Assert.True(player1.IsLocalPlayer);
		Assert.True(controller.GetPlayerForID(0).IsEnemyToLocalPlayer);
	}

	[Fact]
	public void PhaseEndsAndIsReportedBeforeTheNextBegins()
	{
		GameController controller = StartBattle(null);

		// The second transition ends FirstPhase and raises its events before SecondPhase begins.
		controller.TransitionToPhase<FirstPhase>();
		controller.TransitionToPhase<SecondPhase>();

		Assert.IsType<SecondPhase>(controller.CurrentPhase);
		Assert.Equal(new[]
		{
			"begin FirstPhase current FirstPhase", "began FirstPhase",
			"end FirstPhase", "ended FirstPhase", "begin SecondPhase current SecondPhase", "began SecondPhase",
		}, Log);
	}

	[Fact]
	public void PhaseAskedForWhileOneBeginsFollowsItsEvents()
	{
		GameController controller = StartBattle(null);

		controller.TransitionToPhase<InstantPhase>();

		Assert.IsType<SecondPhase>(controller.CurrentPhase);
		Assert.Equal(new[]
		{
			"begin InstantPhase current InstantPhase", "began InstantPhase",
			"end InstantPhase", "ended InstantPhase", "begin SecondPhase current SecondPhase", "began SecondPhase",
		}, Log);
	}
}

/// <summary>
/// The lore hand: cards drawn fill the slots in order, the hand limit calls for a discard, and the
/// AI's draw-up before a play is trimmed back afterwards.
/// </summary>
[Collection("Engine")]
public class LoreHandTests : IDisposable
{
	/// <summary>
	/// Six distinct cards, one more than the hand's five slots, so a test can draw past a full
	/// hand.
	/// </summary>
	private static readonly LoreCardID[] kCards =
	{
		LoreCardID.Daqan_StalwartDefenders, LoreCardID.Daqan_WallOfSteel, LoreCardID.Daqan_BattleCry,
		LoreCardID.Daqan_RuneBlade, LoreCardID.Daqan_Portal, LoreCardID.Daqan_Plunder,
	};

	private int _handChanges;

	public LoreHandTests()
	{
		Engine.Reset();
	}

	public void Dispose()
	{
		Engine.Reset();
	}

	/// <summary>
	/// A player whose deck holds the given cards in that order.
	/// </summary>
	private PlayerController CreatePlayer(params LoreCardID[] cards)
	{
		PlayerController player = new GameObject("Player").AddComponent<PlayerController>();
		player.LoreDeck.initializationList.AddRange(cards);
		player.LoreDeck.CreateLoreDeckForPlayer(player);
		// Counts one event per change; three draws give three.
		player.LoreHandChanged += changed => _handChanges++;
		return player;
	}

	private static void Run(System.Collections.IEnumerator coroutine)
	{
		// Steps the coroutine to its end at once, skipping whatever it yields, so no frames need
		// to run.
		while (coroutine.MoveNext())
		{
		}
	}

	private static LoreCardID[] HandIDs(PlayerController player)
	{
		// Empty slots become INVALID, so the arrays compare slot positions, not just the cards
		// held.
		return player.GetLoreHand().Select(card => card != null ? card.ID : LoreCardID.INVALID).ToArray();
	}

	[Fact]
	public void DrawnCardsFillTheSlotsInOrder()
	{
		PlayerController player = CreatePlayer(kCards);

		LoreCardBase first = player.DrawLoreCardIntoHand();
		player.DrawLoreCardIntoHand();
		player.DrawLoreCardIntoHand();

		Assert.Equal(kCards[0], first.ID);
		Assert.Equal(new[] { kCards[0], kCards[1], kCards[2], LoreCardID.INVALID, LoreCardID.INVALID }, HandIDs(player));
		Assert.Equal(3, player.GetLoreHandQty());
		// The index is a slot position; a card not in the hand gives -1.
		Assert.Equal(1, player.GetHandIndexForCard(player.GetLoreHand()[1]));
		Assert.Equal(3, _handChanges);
	}

	[Fact]
	public void CardOverTheLimitMustBeDiscarded()
	{
		PlayerController player = CreatePlayer(kCards);
		for (int i = 0; i < LoreHand.MAX_CARDS_IN_HAND; i++)
		{
			player.DrawLoreCardIntoHand();
		}
		Assert.False(player.HasTooManyLoreCards);
		Assert.True(player.DebugLoreHandFull());

		// This draw goes past MAX_CARDS_IN_HAND, so one card must be discarded.
		player.DrawLoreCardIntoHand();
		Assert.True(player.HasTooManyLoreCards);

		LoreCardBase discarded = player.GetLoreHand()[1];
		// Discarding slot 1 shifts the later cards left: 0,1,2,3,4 becomes 0,2,3,4 with the last
		// slot empty.
		player.DiscardLoreCardFromHand(discarded);

		Assert.False(player.HasTooManyLoreCards);
		Assert.Equal(new[] { kCards[0], kCards[2], kCards[3], kCards[4], LoreCardID.INVALID }, HandIDs(player));
		Assert.Contains(discarded, player.LoreDeck.deck.GetDiscardCards());
		Assert.Equal(-1, player.GetHandIndexForCard(discarded));
	}

	[Fact]
	public void CardDrawnIntoAFullHandGoesToTheDiscards()
	{
		PlayerController player = CreatePlayer(kCards);
		for (int i = 0; i < LoreHand.MAX_CARDS_BEFORE_ATTACK; i++)
		{
			player.DrawLoreCardIntoHand();
		}

		// With every slot full, the drawn card is still returned but goes straight to the
		// discards.
		LoreCardBase extra = player.DrawLoreCardIntoHand();

		Assert.Equal(LoreHand.MAX_CARDS_BEFORE_ATTACK, player.GetLoreHandQty());
		Assert.Equal(-1, player.GetHandIndexForCard(extra));
		Assert.Contains(extra, player.LoreDeck.deck.GetDiscardCards());
	}

	[Fact]
	public void HandDrawnUpForAnAttackIsTrimmedBack()
	{
		PlayerController player = CreatePlayer(kCards);
		player.DrawLoreCardIntoHand();
		player.DrawLoreCardIntoHand();

		// Draws up from 2 cards and records 2 as TrimToSize, the size to trim back to.
		Run(player.LoreHand.CoroutineDrawToAmt(LoreHand.MAX_CARDS_BEFORE_ATTACK));
		Assert.Equal(LoreHand.MAX_CARDS_BEFORE_ATTACK, player.GetLoreHandQty());
		Assert.Equal(2, player.LoreHand.TrimToSize);

		player.DiscardLoreCardFromHand(player.GetLoreHand()[2]);
		// The hand is then trimmed back to 2. Together with the manual discard, the trimmed cards
		// make three discards in all; that count only works out if the draw-up limit is five.
		Run(player.LoreHand.CoroutineTrimHand(player.LoreHand.TrimToSize));

		Assert.Equal(new[] { kCards[0], kCards[1], LoreCardID.INVALID, LoreCardID.INVALID, LoreCardID.INVALID }, HandIDs(player));
		Assert.Equal(3, player.LoreDeck.deck.GetDiscardCards().Count());
	}

	[Fact]
	public void DrawingUpStopsWhenTheDeckRunsOut()
	{
		PlayerController player = CreatePlayer(kCards[0], kCards[1], kCards[2]);

		Run(player.LoreHand.CoroutineDrawToAmt(LoreHand.MAX_CARDS_BEFORE_ATTACK));

		Assert.Equal(3, player.GetLoreHandQty());
		// An empty deck makes the draw return null rather than throw.
		Assert.Null(player.DrawLoreCardIntoHand());
	}

	[Fact]
	public void ACardsModifierOnAPlayerIsReportedToThePlayer()
	{
		PlayerController player = CreatePlayer();
		int modifierChanges = 0;
		player.ModifiersChanged += target => modifierChanges++;

		((LoreCardChaosOfBattle)LoreCardFactory.CreateCardFromTypeID(LoreCardID.Uthuk_ChaosOfBattle)).ApplyToTarget(player);

		// Applying the card's modifier to the player raises ModifiersChanged exactly once.
		Assert.Equal(1, modifierChanges);
	}

	[Fact]
	public void RestrictedLoreIsLeftOutOfTheDeck()
	{
		PlayerController player = new GameObject("Player").AddComponent<PlayerController>();
		// No initializationList is filled here, so the deck comes from the faction. It should
		// match the full Daqan deck less the one restricted card.
		player.Data.Faction = Faction.Daqan;
		player.AddRestrictedLoreID(LoreCardID.Daqan_Portal);

		player.LoreDeck.CreateLoreDeckForPlayer(player);

		List<LoreCardBase> deck = player.LoreDeck.deck.GetDrawCards().ToList();
		Assert.True(player.IsLoreIDRestricted(LoreCardID.Daqan_Portal));
		Assert.DoesNotContain(deck, card => card.ID == LoreCardID.Daqan_Portal);
		Assert.Equal(LoreCardFactory.CreateDaqanLoreDeck().Count - 1, deck.Count);
	}
}
