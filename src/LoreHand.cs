using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The lore cards a player holds. The hand is a row of slots (the lore area shows one card per
/// slot), filled from the first: a card drawn goes into the first empty slot and a card that
/// leaves closes the gap. A player may keep MAX_CARDS_IN_HAND cards; the last slot holds the card
/// drawn over the limit until one is discarded.
/// </summary>
public class LoreHand
{
	#region Constants

	/// <summary>
	/// The hand limit: a player holding more must discard down to it.
	/// </summary>
	public const int MAX_CARDS_IN_HAND = 4;

	/// <summary>
	/// The slots of a hand: the limit and the one card drawn over it. An AI draws up to this many
	/// before it plays a lore card in combat.
	/// </summary>
	public const int MAX_CARDS_BEFORE_ATTACK = MAX_CARDS_IN_HAND + 1;

	#endregion

	#region Data

	private readonly PlayerController _owner;
	private readonly LoreCardBase[] _cards = new LoreCardBase[MAX_CARDS_BEFORE_ATTACK];
	private int _trimToSize = MAX_CARDS_IN_HAND;

	#endregion

	public LoreHand(PlayerController owner)
	{
		_owner = owner;
	}

	#region Properties

	/// <summary>
	/// The slots, empty ones null; the array itself, so it always has MAX_CARDS_BEFORE_ATTACK
	/// entries.
	/// </summary>
	public LoreCardBase[] Cards
	{
		get { return _cards; }
	}

	public int Count
	{
		get
		{
			int count = 0;
			for (int i = 0; i < _cards.Length; ++i)
			{
				if (_cards[i] != null)
				{
					++count;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// The AI plan the hand's lore plays follow (AIBaseLogic.CurrentOrders).
	/// </summary>
	public AIOrders CurOrders
	{
		get { return AIBaseLogic.CurrentOrders; }
	}

	/// <summary>
	/// The size the hand had before the last CoroutineDrawToAmt (at most the hand limit), which
	/// CoroutineTrimHand brings it back to.
	/// </summary>
	public int TrimToSize
	{
		get { return _trimToSize; }
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Puts the card into the first empty slot; false, with the hand unchanged, when every slot is
	/// taken.
	/// </summary>
	public bool Add(LoreCardBase card)
	{
		if (card == null)
		{
			return false;
		}

		for (int i = 0; i < _cards.Length; ++i)
		{
			if (_cards[i] == null)
			{
				_cards[i] = card;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Takes the card out and moves the cards after it up one slot; false when it is not held.
	/// </summary>
	public bool Remove(LoreCardBase card)
	{
		int index = IndexOf(card);
		if (index < 0)
		{
			return false;
		}

		for (int i = index; i < _cards.Length - 1; ++i)
		{
			_cards[i] = _cards[i + 1];
		}
		_cards[_cards.Length - 1] = null;
		return true;
	}

	public int IndexOf(LoreCardBase card)
	{
		if (card == null)
		{
			return -1;
		}
		return Array.IndexOf(_cards, card);
	}

	/// <summary>
	/// Draws from the owner's deck, one card a frame, until the hand holds amount cards (or the
	/// deck is out of cards), and remembers the size it had for CoroutineTrimHand.
	/// </summary>
	public IEnumerator CoroutineDrawToAmt(int amount)
	{
		_trimToSize = Mathf.Min(Count, MAX_CARDS_IN_HAND);

		int target = Mathf.Min(amount, _cards.Length);
		while (Count < target)
		{
			if (_owner.DrawLoreCardIntoHand() == null)
			{
				DebugBehaviour.LogWarning("LoreHand: no lore card left to draw for " + _owner);
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Discards, one card a frame, the cards held last until the hand holds at most size cards.
	/// </summary>
	public IEnumerator CoroutineTrimHand(int size)
	{
		while (Count > size)
		{
			_owner.DiscardLoreCardFromHand(_cards[Count - 1]);
			yield return null;
		}
	}

	#endregion
}
