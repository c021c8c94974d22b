using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The terrain rules that movement, line of sight and combat rest on, on a board built as the game
/// builds it: the board and its hexes from the map's size (HexBoardFactory.CreateBoard), then the
/// map's terrain laid on the hexes (HexBoardFactory.ApplyTerrainXMLToBoard); and a bandit lore card
/// played by the AI as its attack phase plays one.
/// </summary>
[Collection("Engine")]
public class TerrainTests : IDisposable
{
	private const int kWidth = 6;
	private const int kHeight = 5;

	public TerrainTests()
	{
		Engine.Reset();
		AStarManager.Shutdown();
	}

	public void Dispose()
	{
		AStarManager.Shutdown();
		typeof(GameUIManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Engine.Reset();
	}

	#region Board and units

	/// <summary>
	/// The board prefab and the hex prefab, with what the editor would have wired on them.
	/// </summary>
	private static GameObject BuildPrefab(string path)
	{
		if (path == "Prefabs/HexBoard")
		{
			GameObject boardObj = new GameObject("HexBoard");
			HexBoard board = boardObj.AddComponent<HexBoard>();
			board.Data = boardObj.GetComponent<HexBoardData>();
			board.View = boardObj.GetComponent<HexBoardView>();
			board.View.Center = Child(boardObj, "Center").transform;
			board.HexSelection = Child(boardObj, "Selection");
			GameObject destinationObj = Child(boardObj, "Destination");
			destinationObj.SetActive(false);
			board.DestinationView = destinationObj.AddComponent<HexDestination>();
			board.DestinationView.ArrowMesh = Child(destinationObj, "Arrow");
			board.DestinationView.ParticleDestination = destinationObj.AddComponent<ParticleSystem>();
			board.DestinationView.ArrowGlow = Resources.Load<Material>("Materials/ArrowGlow");
			return boardObj;
		}

		if (path == "Prefabs/Hex")
		{
			GameObject hexObj = new GameObject("Hex");
			HexController hex = hexObj.AddComponent<HexController>();
			Wire(hex, "_view", hexObj.GetComponent<HexView>());
			Wire(hex, "_data", hexObj.GetComponent<HexData>());
			Wire(hex, "_node", hexObj.GetComponent<AStarNode>());
			// Hex and node hash by their coordinates, which the node reads from the hex data.
			Wire(hexObj.GetComponent<AStarNode>(), "_hexData", hexObj.GetComponent<HexData>());
			Child(hexObj, "Grid").AddComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("Materials/HexGrid");
			return hexObj;
		}

		if (path.StartsWith("Prefabs/Effects/"))
		{
			GameObject effectObj = new GameObject(path);
			effectObj.AddComponent<EffectBase>().DestructionMode = new EffectDestructionType();
			return effectObj;
		}

		return null;
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	private static void Wire(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	/// <summary>
	/// A kWidth x kHeight map with the given terrain, e.g. Terrain("Waters", "Water", "6,2").
	/// </summary>
	private static XElement Map(params XElement[] terrain)
	{
		return new XElement("Map", new XAttribute("Id", "TerrainTest"), new XAttribute("Width", kWidth), new XAttribute("Height", kHeight), terrain);
	}

	private static XElement Terrain(string collection, string entry, params string[] coordinates)
	{
		return new XElement(collection, coordinates.Select(coordinate => new XElement(entry, coordinate)));
	}

	private static void BuildBoard(XElement map)
	{
		Engine.PrefabBuilder = BuildPrefab;

		// The board reads the camera's zoom when it initializes.
		CreateWired<CameraController>("Camera");

		HexBoardFactory.CreateBoard(map);
		HexBoard.InitializeBoard();
		HexBoardFactory.ApplyTerrainXMLToBoard(map, HexBoard.GetAllHexes());
	}

	private static HexController Hex(int x, int z)
	{
		HexController hex = HexBoard.GetHex(x, z);
		Assert.NotNull(hex);
		return hex;
	}

	/// <summary>
	/// A unit of the player with the given combat value, given its abilities, then placed on the hex.
	/// </summary>
	private static UnitController CreateUnit(int x, int z, int playerId, int combatValue, Action<GameObject> addAbilities = null)
	{
		GameObject unitObj = new GameObject("Unit");
		UnitController unit = unitObj.AddComponent<UnitController>();
		unit.UnitData = unitObj.GetComponent<UnitData>();
		unit.UnitData.PlayerID = playerId;
		unit.UnitData.CombatValue = combatValue;
		unit.UnitData.MaxHP = 4;
		unit.UnitData.CurrentHP = 4;
		if (addAbilities != null)
		{
			addAbilities(unitObj);
		}
		unit.SyncToHex(Hex(x, z));
		return unit;
	}

	/// <summary>
	/// A part of the battle screen as the scene holds it: every reference the editor would have set
	/// (widgets, particles, child objects and the screen's own parts) is given a new child carrying
	/// that component. Built inactive and woken once wired.
	/// </summary>
	private static T CreateWired<T>(string name) where T : Component
	{
		GameObject obj = new GameObject(name);
		obj.SetActive(false);
		T component = obj.AddComponent<T>();
		WireFields(component, 2);
		obj.SetActive(true);
		return component;
	}

	private static void WireFields(Component component, int depth)
	{
		for (Type type = component.GetType(); type.IsSubclassOf(typeof(MonoBehaviour)); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
				if (!serialized || field.GetValue(component) != null)
				{
					continue;
				}

				Type fieldType = field.FieldType;
				if (fieldType == typeof(GameObject))
				{
					field.SetValue(component, Child(component.gameObject, field.Name));
				}
				else if (fieldType == typeof(Transform))
				{
					field.SetValue(component, Child(component.gameObject, field.Name).transform);
				}
				else if (fieldType == typeof(Material))
				{
					field.SetValue(component, Resources.Load<Material>(field.Name));
				}
				else if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract
					&& (fieldType.Assembly != typeof(GameController).Assembly || (fieldType.Name.StartsWith("GameUI") && depth > 0)))
				{
					GameObject child = Child(component.gameObject, field.Name);
					Component part = (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(fieldType).Invoke(child, null);
					if (fieldType.Assembly == typeof(GameController).Assembly)
					{
						WireFields(part, depth - 1);
					}
					field.SetValue(component, part);
				}
			}
		}
	}

	/// <summary>
	/// The battle screen's areas a lore card speaks to; the manager's own Awake (which wants every
	/// area) is not run, so it is registered as the instance directly.
	/// </summary>
	private static void CreateGameUI()
	{
		GameObject uiObj = new GameObject("UI");
		uiObj.SetActive(false);
		GameUIManager gameUI = uiObj.AddComponent<GameUIManager>();
		Wire(gameUI, "_playerArea", CreateWired<GameUIEnemyArea>("PlayerArea"));
		Wire(gameUI, "_enemyArea", CreateWired<GameUIEnemyArea>("EnemyArea"));
		Wire(gameUI, "_notificationArea", CreateWired<GameUINotificationArea>("NotificationArea"));
		typeof(GameUIManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, gameUI);
	}

	#endregion

	[Fact]
	public void WaterBlocksTheWayAndForestEndsTheMove()
	{
		BuildBoard(Map(Terrain("Waters", "Water", "6,2"), Terrain("Forests", "Forest", "2,2"), Terrain("Invalids", "Invalid", "3,3")));
		UnitController unit = CreateUnit(4, 2, 0, 3);
		UnitController flyer = CreateUnit(8, 0, 0, 3, unitObj => unitObj.AddComponent<UnitAbilityFlying>());

		HashSet<HexController> moves = MovementLogic.GetPotentialMoveHexesForUnit(unit, unit.CurrentHex, 2);

		// Water and invalid hexes cannot be entered; the forest can, but the move ends there, so
		// the hex behind it, two steps away only through the forest, is out of reach.
		Assert.DoesNotContain(Hex(6, 2), moves);
		Assert.DoesNotContain(Hex(3, 3), moves);
		Assert.Contains(Hex(2, 2), moves);
		Assert.DoesNotContain(Hex(0, 2), moves);
		Assert.DoesNotContain(Hex(8, 2), moves);
		Assert.Contains(Hex(7, 1), moves);

		// The way to the hex behind the water goes around it.
		HashSet<HexController> enterable = HexBoard.GetNeighborHexes(unit.CurrentHex, 4, hex => hex.CanUnitOccupy(unit));
		List<AStarNode> path = MovementLogic.GetPathFromHexToHex(unit.CurrentHex, Hex(8, 2), enterable, false);
		Assert.Equal(4, path.Count);
		Assert.DoesNotContain(Hex(6, 2).Node, path);
		Assert.Equal(Hex(8, 2).Node, path.Last());

		// With the hexes around the goal left out, the path ends on a hex as near to the goal as the
		// unit can get: where it stands, not one reached the long way round.
		enterable.ExceptWith(HexBoard.GetNeighborHexes(Hex(8, 2), 1, hex => true));
		enterable.Add(Hex(8, 2));
		path = MovementLogic.GetPathFromHexToHex(unit.CurrentHex, Hex(8, 2), enterable, false);
		Assert.Equal(new[] { unit.CurrentHex.Node }, path);

		// Distance maps never step onto water either.
		Dictionary<HexController, int> distances = AStarManager.BuildPureDistanceMap(unit.CurrentHex);
		Assert.False(distances.ContainsKey(Hex(6, 2)));
		Assert.Equal(3, distances[Hex(8, 2)]);

		// A flying unit passes over water but not over an invalid hex.
		Assert.True(Hex(6, 2).CanUnitEnter(flyer));
		Assert.False(Hex(3, 3).CanUnitEnter(flyer));
	}

	[Fact]
	public void ForestAndInvalidLosBlockTheSightLineButWaterDoesNot()
	{
		BuildBoard(Map(
			Terrain("Forests", "Forest", "4,0"),
			Terrain("Waters", "Water", "4,2"),
			Terrain("InvalidLOSs", "InvalidLOS", "4,4")));

		List<HexController> blockers;
		Assert.True(LOSManager.Instance.IsLOSBlocked(Hex(2, 0), Hex(6, 0), LineOfSightFlags.None, out blockers));
		Assert.Contains(Hex(4, 0), blockers);
		Assert.False(LOSManager.Instance.IsLOSBlocked(Hex(2, 2), Hex(6, 2), LineOfSightFlags.None, out blockers));
		Assert.True(LOSManager.Instance.IsLOSBlocked(Hex(2, 4), Hex(6, 4), LineOfSightFlags.None, out blockers));

		// A unit that sees over blocking terrain is not stopped by the forest.
		Assert.False(LOSManager.Instance.IsLOSBlocked(Hex(2, 0), Hex(6, 0), LineOfSightFlags.BlockingTerrain, out blockers));
		Assert.Equal(LineOfSightFlags.BlockingTerrain, Hex(4, 0).GetBlockingFlags());
	}

	[Fact]
	public void ForestCapsAttacksOutOfItAndABuildingShieldsItsOccupant()
	{
		BuildBoard(Map(Terrain("Forests", "Forest", "4,2", "4,0"), Terrain("Buildings", "Building", "6,4")));
		UnitController inForest = CreateUnit(4, 2, 0, 4);
		UnitController bandit = CreateUnit(4, 0, 0, 4, unitObj => unitObj.AddComponent<UnitAbilityBanditForest>());
		UnitController outside = CreateUnit(6, 2, 1, 3);
		UnitController inBuilding = CreateUnit(6, 4, 0, 3);
		UnitController weak = CreateUnit(7, 3, 1, 1);
		UnitController weakInOpen = CreateUnit(8, 2, 1, 1);

		// At most two dice out of the forest; attacks into it are not capped.
		Assert.Equal(2, inForest.GetMaxCombatValue(new CombatResults(inForest, outside)));
		Assert.Equal(3, outside.GetMaxCombatValue(new CombatResults(outside, inForest)));

		// A bandit turns the forest round: its own attacks are free, attacks on it are capped.
		Assert.Equal(4, bandit.GetMaxCombatValue(new CombatResults(bandit, outside)));
		Assert.Equal(2, outside.GetMaxCombatValue(new CombatResults(outside, bandit)));

		// Attacks into the building lose a die, so a one-die unit cannot strike back at the unit
		// inside; outside the building it can.
		Assert.Equal(0, weak.GetMaxCombatValue(new CombatResults(weak, inBuilding)));
		Assert.False(CombatLogic.CanDefenderCounterAttack(inBuilding, weak));
		Assert.True(CombatLogic.CanDefenderCounterAttack(outside, weakInOpen));

		// Leaving the forest takes its cap away.
		inForest.SyncToHex(Hex(5, 1));
		Assert.Equal(4, inForest.GetMaxCombatValue(new CombatResults(inForest, outside)));
	}

	[Fact]
	public void BanditAiPlaysRaidAndTheRaidedUnitCannotStrikeBackThisTurn()
	{
		BuildBoard(FENVIBEXTools.GetXElementFromAsset("Data/Maps/Skirmish1_Map"));
		new GameObject("Persistent").AddComponent<PersistentGameObject>().ActiveMission = Mission.TypeID.Skirmish1;
		GameController controller = new GameObject("GameController").AddComponent<GameController>();
		// The battle is set up here, step by step, rather than started and deployed by the controller.
		controller.enabled = false;
		new GameObject("UnitManager").AddComponent<UnitManager>();
		CreateGameUI();
		AIBaseLogic.InitializeAI();
		PlayerController bandits = controller.GetPlayerForID(0);
		PersistentGameObject.Instance.StartCoroutine(controller.CurrentMission.InitializeMission(bandits, controller.GetPlayerForID(1), HexBoard.Instance));
		Engine.Run(100, 0.05f);
		Assert.True(controller.CurrentMission.IsInitialized);

		bandits.IsAI = true;
		bandits.Data.Faction = Faction.Bandit;
		bandits.Data.LoreCount = 3;
		UnitController raider = CreateUnit(4, 2, 0, 3);
		UnitController defender = CreateUnit(6, 2, 1, 3);
		raider.ActivateUnit();

		// The bandit deck as the lore phase builds it: no ranged unit, so no Shadow Bolts.
		bandits.LoreDeck.CreateLoreDeckForPlayer(bandits);
		int deckSize = bandits.LoreDeck.deck.GetDrawCards().Count();
		for (int i = 0; i < deckSize; i++)
		{
			bandits.DrawLoreCardIntoHand();
		}
		LoreCardBase[] hand = bandits.GetLoreHand().Where(card => card != null).ToArray();
		Assert.Equal(new[] { LoreCardID.Bandits_CleverRuse, LoreCardID.Bandits_CunningGambit, LoreCardID.Bandits_Raid, LoreCardID.Bandits_Ransack },
			hand.Select(card => card.ID).OrderBy(id => id.ToString()));
		LoreCardRaid raid = hand.OfType<LoreCardRaid>().Single();

		// The attack phase, where the AI scores the card, orders it and plays it on its attacker.
		PhaseAttack attackPhase = controller.gameObject.AddComponent<PhaseAttack>();
		Wire(controller, "_currentPhase", attackPhase);
		Assert.True(raid.IsPlayNowPossible());
		Assert.Same(raider, raid.Target);
		AIBaseLogic.CurrentOrders = new AIOrders(null);
		AIBaseLogic.CurrentOrders.AssignLoreCardOrder(raid);
		Assert.True(CombatLogic.CanDefenderCounterAttack(raider, defender));

		attackPhase.StartCoroutine(attackPhase.CoroutineTryPlannedTargetLoreCard(raider));
		Engine.Run(200, 0.05f);

		Assert.Equal(1, bandits.Data.LoreCount);
		Assert.DoesNotContain(raid, bandits.GetLoreHand());
		Assert.False(CombatLogic.CanDefenderCounterAttack(raider, defender));
		Assert.True(CombatLogic.CanDefenderCounterAttack(defender, raider));

		// The raid ends with the bandits' turn.
		controller.EndTurn();
		Engine.Step(0.05f);
		Assert.True(CombatLogic.CanDefenderCounterAttack(raider, defender));
	}
}
