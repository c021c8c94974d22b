using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The selection utilities: a tapped target in the utility's set is taken, anything else is
/// refused, and only one utility runs at a time.
/// </summary>
[Collection("Engine")]
public class SelectionUtilityTests : IDisposable
{
	/// <summary>
	/// Created in the constructor after the persistent object and its mission exist; the utilities
	/// in both tests are added to its game object.
	/// </summary>
	private readonly GameController _controller;

	public SelectionUtilityTests()
	{
		Engine.Reset();
		PersistentGameObject persistent = new GameObject("Persistent").AddComponent<PersistentGameObject>();
		persistent.ActiveMission = Mission.TypeID.Skirmish1;
		_controller = new GameObject("GameController").AddComponent<GameController>();
		new GameObject("InteractionManager").AddComponent<InteractionManager>();
	}

	/// <summary>
	/// Resets again so that objects made by this test do not remain for the next one in the Engine
	/// collection.
	/// </summary>
	public void Dispose()
	{
		Engine.Reset();
	}

	/// <summary>
	/// NGUI's camera sends OnClick to the tapped object.
	/// </summary>
	private static void Tap(UnitController unit)
	{
		unit.GetComponent<Interactable>().OnClick();
	}

	[Fact]
	public void UnitInTheSetIsTakenAndOthersAreRefused()
	{
		UnitController valid = new GameObject("Valid").AddComponent<UnitController>();
		UnitController invalid = new GameObject("Invalid").AddComponent<UnitController>();
		UtilitySelectUnit utility = _controller.gameObject.AddComponent<UtilitySelectUnit>();
		utility.Initialize(new[] { valid }, 1);
		List<UnitController> pending = new List<UnitController>();
		List<UnitController> confirmed = null;
		utility.ItemPending += pending.Add;
		utility.Confirm += units => confirmed = units;

		Assert.True(UtilityBase.TryStartUtility(utility));
		Assert.True(_controller.IsUtilityRunning);

		// Tapped twice because a second tap is what takes a pending unit; neither tap may make the
		// outside unit pending or confirm it.
		Tap(invalid);
		Tap(invalid);
		Assert.Empty(pending);
		Assert.Null(confirmed);

		// The first tap makes the unit pending, the second takes it.
		Tap(valid);
		Assert.Null(confirmed);
		Tap(valid);
		// The unit is in pending once: the second tap confirms it without raising ItemPending
		// again.
		Assert.Equal(new[] { valid }, pending);
		Assert.Equal(new[] { valid }, confirmed);
	}

	[Fact]
	public void SecondUtilityIsRefusedUntilTheFirstEnds()
	{
		UtilitySelectHex first = _controller.gameObject.AddComponent<UtilitySelectHex>();
		first.Initialize(new HexController[0], 1);
		bool ended = false;
		first.UtilityEnded += utility => ended = true;
		Assert.True(UtilityBase.TryStartUtility(first));

		UtilitySelectHex second = _controller.gameObject.AddComponent<UtilitySelectHex>();
		second.Initialize(new HexController[0], 1);
		// Refused while the first still runs; both have the same empty target set, so only the
		// running utility decides.
		Assert.False(UtilityBase.TryStartUtility(second));

		first.EndUtility();
		Assert.True(ended);
		Assert.False(_controller.IsUtilityRunning);

		// Accepted once EndUtility has cleared the running state, which the ended flag and
		// IsUtilityRunning confirm above.
		UtilitySelectHex third = _controller.gameObject.AddComponent<UtilitySelectHex>();
		third.Initialize(new HexController[0], 1);
		Assert.True(UtilityBase.TryStartUtility(third));
	}
}

/// <summary>
/// The scoreboard shows what a win condition scores.
/// </summary>
[Collection("Engine")]
public class ScoreboardTests : IDisposable
{
	private static readonly FieldInfo s_uiInstance = typeof(GameUIManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);

	public ScoreboardTests()
	{
		Engine.Reset();
	}

	public void Dispose()
	{
		// CreateGameUI sets this static instance, so it is cleared here to keep it from reaching
		// the next test.
		s_uiInstance.SetValue(null, null);
		Engine.Reset();
	}

	private static T AddChild<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<T>();
	}

	private static GameUIScoreboard CreateScoreboard()
	{
		GameUIScoreboard scoreboard = new GameObject("Scoreboard").AddComponent<GameUIScoreboard>();
		scoreboard.LblTitle = AddChild<UILabel>(scoreboard.gameObject, "Title");
		scoreboard.LblValue = AddChild<UILabel>(scoreboard.gameObject, "Value");
		scoreboard.LayoutPips = AddChild<UIGrid>(scoreboard.gameObject, "Pips");
		scoreboard.PipTemplate = AddChild<UISprite>(scoreboard.gameObject, "PipTemplate").gameObject;
		scoreboard.TweenVisible = scoreboard.gameObject.AddComponent<TweenAlpha>();
		return scoreboard;
	}

	/// <summary>
	/// A battle screen with only the player areas; its Awake (which wants every area) is not run,
	/// so the manager is registered as the instance directly.
	/// </summary>
	private static void CreateGameUI(GameUIScoreboard playerScoreboard)
	{
		GameObject uiObject = new GameObject("UI");
		// Made inactive before the manager is added, so that adding it does not run its Awake.
		uiObject.SetActive(false);
		GameUIManager gameUI = uiObject.AddComponent<GameUIManager>();

		GameUIEnemyArea playerArea = new GameObject("PlayerArea").AddComponent<GameUIEnemyArea>();
		playerArea.Scoreboard = playerScoreboard;
		GameUIEnemyArea enemyArea = new GameObject("EnemyArea").AddComponent<GameUIEnemyArea>();
		// The private area fields are found by name; if a field is renamed, GetField returns null
		// and SetValue throws.
		typeof(GameUIManager).GetField("_playerArea", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gameUI, playerArea);
		typeof(GameUIManager).GetField("_enemyArea", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gameUI, enemyArea);
		s_uiInstance.SetValue(null, gameUI);
	}

	/// <summary>
	/// Drains the coroutine at once: MoveNext is called until it returns false and the yielded
	/// values are ignored, so nothing waits on frames or time.
	/// </summary>
	private static void Run(IEnumerator coroutine)
	{
		while (coroutine.MoveNext())
		{
		}
	}

	[Fact]
	public void TimedWinConditionLightsOnePipPerRoundSurvived()
	{
		PersistentGameObject persistent = new GameObject("Persistent").AddComponent<PersistentGameObject>();
		persistent.ActiveMission = Mission.TypeID.Skirmish1;
		GameController controller = new GameObject("GameController").AddComponent<GameController>();
		GameUIScoreboard scoreboard = CreateScoreboard();
		CreateGameUI(scoreboard);

		// A round limit of 4 gives the four pips checked below.
		WinConditionBase winCondition = WinConditionBase.Deserialize(XElement.Parse("<WinCondition type=\"Deathmatch\"><RoundLimit>4</RoundLimit></WinCondition>"));
		winCondition.InitializeWinCondition(controller.GetPlayerForID(0), controller.GetPlayerForID(1));
		scoreboard.Initialize(winCondition);

		// Both players' turns make a round.
		controller.EndTurn();
		controller.EndTurn();
		Run(winCondition.CoroutineScoreTurn());

		// The true argument takes inactive children too, so every pip is read; one round survived
		// out of four gives one full pip and three empty ones.
		string[] pips = scoreboard.LayoutPips.GetComponentsInChildren<UISprite>(true).Select(pip => pip.spriteName).ToArray();
		Assert.Equal(new[] { "ScorePipFull", "ScorePipEmpty", "ScorePipEmpty", "ScorePipEmpty" }, pips);
	}
}
