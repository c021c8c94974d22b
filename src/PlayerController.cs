using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One side of a battle, a child of the GameController: who controls it (a person here, a person
/// on the other device, or the AI), its units on the board, the army it may deploy, its lore deck
/// and hand, its command cards, and the modifiers lore cards put on the player itself.
/// </summary>
[RequireComponent(typeof(LoreCardDeck), typeof(NetworkGameTimer))]
public class PlayerController : MonoBehaviour, IModifierTarget
{
	#region Data

	[SerializeField] private PlayerData _data = new PlayerData();
	[SerializeField] private bool _isAI;
	[SerializeField] private AIBaseLogic.AIDifficulty _difficulty = AIBaseLogic.AIDifficulty.Hard;

	private LoreCardDeck _loreDeck;
	private LoreHand _loreHand;
	private NetworkGameTimer _timer;

	private readonly List<CommandCardBase> _commandCards = new List<CommandCardBase>();

	/// <summary>
	/// The count of each unit type the mission (or the campaign army) lets the player deploy;
	/// sorted by type so the deployable army lists each faction's units in their order.
	/// </summary>
	private readonly SortedDictionary<UnitData.UnitType, int> _missionArmyCounts = new SortedDictionary<UnitData.UnitType, int>();

	private readonly HashSet<LoreCardID> _restrictedLoreIDs = new HashSet<LoreCardID>();

	/// <summary>
	/// The units the player lost, by the turn (GameController.TurnCount) they died in.
	/// </summary>
	private readonly Dictionary<int, List<UnitController>> _casualtiesByTurn = new Dictionary<int, List<UnitController>>();

	#endregion

	#region Events

	/// <summary>
	/// Raised when one of the player's units is killed, before it leaves the board.
	/// </summary>
	public event Action<UnitController> UnitDied = delegate { };

	/// <summary>
	/// Raised whenever a card enters or leaves the lore hand.
	/// </summary>
	public event Action<PlayerController> LoreHandChanged = delegate { };

	public event Action<IModifierTarget> ModifiersChanged = delegate { };

	#endregion

	#region Properties

	public PlayerData Data
	{
		get { return _data; }
	}

	public bool IsAI
	{
		get { return _isAI; }
		set { _isAI = value; }
	}

	public AIBaseLogic.AIDifficulty Difficulty
	{
		get { return _difficulty; }
		set { _difficulty = value; }
	}

	public AIBaseLogic.AIDifficulty AIDifficulty
	{
		get { return _difficulty; }
	}

	/// <summary>
	/// The player this device plays (GameController.LocalPlayer).
	/// </summary>
	public bool IsLocalPlayer
	{
		get { return GameController.Instance != null && GameController.Instance.LocalPlayer == this; }
	}

	public bool IsEnemyToLocalPlayer
	{
		get { return !IsLocalPlayer; }
	}

	/// <summary>
	/// The player who takes the first turn of every round; set by the GameController.
	/// </summary>
	public bool IsStartingPlayer { get; internal set; }

	/// <summary>
	/// Set while the player's lore card is being cast, from paying for it until it completes.
	/// </summary>
	public bool IsCastingLoreCard { get; set; }

	/// <summary>
	/// One of the player's units retreated this round; cleared at the end of the player's turn.
	/// </summary>
	public bool PlayerHadUnitRetreatThisRound { get; set; }

	/// <summary>
	/// The player's clock in a network game, a component beside this one.
	/// </summary>
	public NetworkGameTimer Timer
	{
		get { return _timer; }
	}

	public LoreCardDeck LoreDeck
	{
		get { return _loreDeck; }
	}

	public LoreHand LoreHand
	{
		get { return _loreHand; }
	}

	/// <summary>
	/// Every lore card the player has in play: the hand, then the deck still to be drawn.
	/// </summary>
	public IEnumerable<LoreCardBase> LoreCardDeck
	{
		get
		{
			foreach (LoreCardBase card in _loreHand.Cards)
			{
				if (card != null)
				{
					yield return card;
				}
			}

			if (_loreDeck.deck != null)
			{
				foreach (LoreCardBase card in _loreDeck.deck.GetDrawCards())
				{
					yield return card;
				}
			}
		}
	}

	/// <summary>
	/// Over the hand limit: a card has to be discarded before the lore phase can end.
	/// </summary>
	public bool HasTooManyLoreCards
	{
		get { return _loreHand.Count > LoreHand.MAX_CARDS_IN_HAND; }
	}

	/// <summary>
	/// The army the player may deploy, one entry per unit type in type order.
	/// </summary>
	public List<PlayerArmyUnit> DeployableUnits
	{
		get { return _data.ArmyData.KnownArmyUnits; }
	}

	/// <summary>
	/// How many of the player's units are alive on the board.
	/// </summary>
	public int UnitCount
	{
		get
		{
			HashSet<UnitController> units = GetAllUnits();
			return units != null ? units.Count : 0;
		}
	}

	#endregion

	#region Unity

	private void Awake()
	{
		_loreDeck = GetComponent<LoreCardDeck>();
		_loreHand = new LoreHand(this);
		_timer = GetComponent<NetworkGameTimer>();

		// Every player holds the standard cards and the cards of the scout range (scout and
		// forfeit); the special cards come with the units (AddCommandCardsForUnits).
		foreach (CommandCardType type in Enum.GetValues(typeof(CommandCardType)))
		{
			if (type != CommandCardType.INVALID && (CommandCardBase.IsTypeIDStandard(type) || CommandCardBase.IsTypeIDScout(type)))
			{
				AddCommandCard(type);
			}
		}
	}

	#endregion

	#region Units

	/// <summary>
	/// The player's living units on the board, NPCs left out; null when there are none.
	/// </summary>
	public HashSet<UnitController> GetAllUnits()
	{
		int playerID = _data.ID;
		return UnitManager.FindUnits(unit => unit.UnitData != null && unit.UnitData.PlayerID == playerID && !unit.UnitData.IsNPC
			&& !unit.UnitData.IsDead && unit.CurrentHex != null);
	}

	/// <summary>
	/// The player's units ordered (activated) this turn; null when there are none.
	/// </summary>
	public HashSet<UnitController> GetActivatedUnits()
	{
		return FindUnits(unit => unit.IsActivated);
	}

	/// <summary>
	/// The player's units that command cards can order; null when there are none.
	/// </summary>
	public HashSet<UnitController> GetOrderableUnits()
	{
		return FindUnits(unit => unit.UnitData.IsOrderable);
	}

	/// <summary>
	/// The living NPCs that belong to the player's side; empty when there are none.
	/// </summary>
	public HashSet<UnitController> FindNPCUnits()
	{
		int playerID = _data.ID;
		HashSet<UnitController> npcs = UnitManager.FindUnits(unit => unit.UnitData != null && unit.UnitData.PlayerID == playerID && unit.UnitData.IsNPC
			&& !unit.UnitData.IsDead);
		return npcs ?? new HashSet<UnitController>();
	}

	/// <summary>
	/// Records the unit as lost in the current turn and tells the listeners (the win conditions).
	/// </summary>
	public void AddPlayerCasualty(UnitController unit)
	{
		int turn = GameController.Instance.TurnCount;
		List<UnitController> casualties;
		if (!_casualtiesByTurn.TryGetValue(turn, out casualties))
		{
			casualties = new List<UnitController>();
			_casualtiesByTurn.Add(turn, casualties);
		}
		casualties.Add(unit);

		UnitDied(unit);
	}

	public bool PlayerHasCasualtyForTurnNumber(int turnNumber)
	{
		List<UnitController> casualties;
		return _casualtiesByTurn.TryGetValue(turnNumber, out casualties) && casualties.Count > 0;
	}

	#endregion

	#region Army

	/// <summary>
	/// Sets how many units of the type the player may deploy; takes effect with
	/// DeployableUnitsInitialized.
	/// </summary>
	public void SetMissionArmyCount(UnitData.UnitType type, int qty)
	{
		_missionArmyCounts[type] = qty;
	}

	/// <summary>
	/// Builds the deployable army from the counts set: one entry per type with units to deploy, at
	/// the type's cost.
	/// </summary>
	public void DeployableUnitsInitialized()
	{
		List<PlayerArmyUnit> army = _data.ArmyData.KnownArmyUnits;
		army.Clear();
		foreach (KeyValuePair<UnitData.UnitType, int> count in _missionArmyCounts)
		{
			if (count.Value <= 0)
			{
				continue;
			}

			PlayerArmyUnit armyUnit = new PlayerArmyUnit(count.Key, count.Value, UnitData.GetDefaultCostForUnitType(count.Key));
			armyUnit.PlayerID = _data.ID;
			army.Add(armyUnit);
		}
	}

	/// <summary>
	/// What a unit of the type costs this player: its army's price, or the type's default cost for
	/// a unit the army does not hold.
	/// </summary>
	public int GetCostOfUnitType(UnitData.UnitType type)
	{
		return GetCostOfUnitType(type, DeployableUnits);
	}

	public static int GetCostOfUnitType(UnitData.UnitType type, List<PlayerArmyUnit> army)
	{
		if (army != null)
		{
			PlayerArmyUnit armyUnit = army.Find(unit => unit.Type == type);
			if (armyUnit != null)
			{
				return armyUnit.Cost;
			}
		}
		return UnitData.GetDefaultCostForUnitType(type);
	}

	#endregion

	#region Lore

	public LoreCardBase[] GetLoreHand()
	{
		return _loreHand.Cards;
	}

	public int GetLoreHandQty()
	{
		return _loreHand.Count;
	}

	public int GetHandIndexForCard(LoreCardBase card)
	{
		return _loreHand.IndexOf(card);
	}

	/// <summary>
	/// Draws the top card of the lore deck into the hand; null when the deck has none left.
	/// </summary>
	public LoreCardBase DrawLoreCardIntoHand()
	{
		LoreCardBase card = _loreDeck.DrawLoreCard();
		if (card == null)
		{
			DebugBehaviour.LogWarning("No lore card to draw for " + this);
			return null;
		}

		AddLoreCardToHand(card);
		return card;
	}

	/// <summary>
	/// A card that finds every slot taken goes to the discard pile instead.
	/// </summary>
	public void AddLoreCardToHand(LoreCardBase card)
	{
		if (card == null)
		{
			return;
		}

		if (!_loreHand.Add(card))
		{
			DebugBehaviour.LogWarning("Lore hand full, discarding " + card + " for " + this);
			_loreDeck.DiscardLoreCard(card);
		}
		LoreHandChanged(this);
	}

	/// <summary>
	/// Moves the card from the hand to the deck's discard pile.
	/// </summary>
	public void DiscardLoreCardFromHand(LoreCardBase card)
	{
		if (!_loreHand.Remove(card))
		{
			DebugBehaviour.LogWarning("Trying to discard " + card + " which is not in the hand of " + this);
			return;
		}

		_loreDeck.DiscardLoreCard(card);
		LoreHandChanged(this);
	}

	/// <summary>
	/// At the hand limit (the AI does not draw then).
	/// </summary>
	public bool DebugLoreHandFull()
	{
		return _loreHand.Count >= LoreHand.MAX_CARDS_IN_HAND;
	}

	/// <summary>
	/// Lets every card in the hand check whether it can be played now (its listeners hear of a
	/// change).
	/// </summary>
	public void CheckLoreCardAvailability()
	{
		foreach (LoreCardBase card in _loreHand.Cards)
		{
			if (card != null)
			{
				card.CheckPlayability();
			}
		}
	}

	public bool IsLoreIDRestricted(LoreCardID id)
	{
		return _restrictedLoreIDs.Contains(id);
	}

	/// <summary>
	/// Keeps the card out of the player's lore deck (the mission's RestrictedLoreList).
	/// </summary>
	public void AddRestrictedLoreID(LoreCardID id)
	{
		_restrictedLoreIDs.Add(id);
	}

	/// <summary>
	/// In a network game, tells the other device which card of the hand this device's player
	/// played, and on what.
	/// </summary>
	public void SubmitNetPlayedLoreCard(LoreCardBase card, uint[] targets)
	{
		if (!NetworkController.IsNetGameConnected || !IsLocalPlayer)
		{
			return;
		}

		NetworkMessageController.SendMessage(new NetMessageLoreCardPlayed(GetHandIndexForCard(card), targets), true);
	}

	/// <summary>
	/// Plays the card in the given slot as the other device reported it.
	/// </summary>
	public IEnumerator CoroutineNetCardPlayed(int handIndex, uint[] targets)
	{
		LoreCardBase[] hand = _loreHand.Cards;
		LoreCardBase card = (handIndex >= 0 && handIndex < hand.Length) ? hand[handIndex] : null;
		if (card == null)
		{
			DebugBehaviour.LogError("No lore card at hand index " + handIndex + " for " + this);
			yield break;
		}

		yield return PersistentGameObject.Instance.StartCoroutine(card.CoroutinePlayNetCard(targets));
	}

	#endregion

	#region Command Cards

	/// <summary>
	/// Every command card the player holds, in a list of its own.
	/// </summary>
	public List<CommandCardBase> GetCommandCardHand()
	{
		return new List<CommandCardBase>(_commandCards);
	}

	/// <summary>
	/// The cards of the scout range: scout and forfeit.
	/// </summary>
	public List<CommandCardBase> GetScoutCommandCardHand()
	{
		return _commandCards.FindAll(card => CommandCardBase.IsTypeIDScout(card.TypeID));
	}

	/// <summary>
	/// Gives the player the special card of each unit type it has on the board, once per card.
	/// </summary>
	public void AddCommandCardsForUnits()
	{
		HashSet<UnitController> units = GetAllUnits();
		if (units == null)
		{
			return;
		}

		foreach (UnitController unit in units)
		{
			CommandCardType type = CommandCardFactory.GetCommandCardTypeForUnit(unit.UnitData.UnitID);
			if (type != CommandCardType.INVALID && !_commandCards.Exists(card => card.TypeID == type))
			{
				AddCommandCard(type);
			}
		}
	}

	public void UnexhaustCommandCards()
	{
		foreach (CommandCardBase card in _commandCards)
		{
			card.IsExhausted = false;
		}
	}

	#endregion

	#region IModifierTarget

	public void ModifierAdded(ModifierBase newMod)
	{
		ModifiersChanged(this);
	}

	public void ModifierRemoved(ModifierBase modRemoved)
	{
		ModifiersChanged(this);
	}

	public GameObject GetGameObject()
	{
		return gameObject;
	}

	#endregion

	#region Private Methods

	private HashSet<UnitController> FindUnits(Predicate<UnitController> filter)
	{
		HashSet<UnitController> units = GetAllUnits();
		if (units == null)
		{
			return null;
		}

		units.RemoveWhere(unit => !filter(unit));
		return units.Count > 0 ? units : null;
	}

	private void AddCommandCard(CommandCardType type)
	{
		CommandCardBase card = CommandCardFactory.CreateCommandCardForType(type);
		card.transform.parent = transform;
		_commandCards.Add(card);
	}

	#endregion

	public override string ToString()
	{
		return string.Format("[PlayerController: {0}, IsAI={1}]", _data, _isAI);
	}
}
