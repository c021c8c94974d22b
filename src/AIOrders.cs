/*
 * Holds one candidate AI plan built around a command card: unit move orders and lore card picks
 * are added one at a time, Score ranks the plan, and CompareTo sorts plans so the highest score
 * comes first. The order list and the lore orders are created only on their first assignment, so
 * their getters can see null before then. Reset zeroes the score, restores the card's start values
 * and drops all three references, so the object starts empty again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class AIOrders : IComparable<AIOrders>
{

	CommandCardBase _card;
	/// <summary>
	/// Ranks this plan against others through CompareTo and is set back to 0 by Reset.
	/// </summary>
	public float Score;
    LoreOrderAI _loreOrders;
 	
 	List<UnitOrderAI> _orders;

    public AIOrders(CommandCardBase card)
	{
		_card = card;
		Score = 0;
	}

    public int OrderCount { get { return _orders != null ? _orders.Count : 0; } }
    public CommandCardBase Card { get { return _card; } }
    /// <summary>
    /// Returns null until AssignOrder first runs and again after Reset, while OrderCount reports 0
    /// in those cases.
    /// </summary>
    public List<UnitOrderAI> AllOrders { get { return _orders; } }
    public LoreOrderAI LoreOrders { get { return _loreOrders; } }

    public void AssignOrder(UnitOrderAI newOrder)
    {
        if (_orders == null)
        {
            _orders = new List<UnitOrderAI>();
        }

        _orders.Add(newOrder);

    }

    public void AssignLoreCardOrder(LoreCardBase cardToPlay)
    {
        if (_loreOrders == null)
        {
            _loreOrders = new LoreOrderAI();
        }

        _loreOrders.AssignLoreCardOrder(cardToPlay);

    }

    /// <summary>
    /// Returns false when no lore order has been assigned, and for any play type other than
    /// Offensive or Defensive.
    /// </summary>
    public bool HasLoreOrders(LoreCardBase.LoreCardPlayType type)
    {
        if (_loreOrders == null)
        {
            return false;
        }

        if (type == LoreCardBase.LoreCardPlayType.Offensive)
        {
            return _loreOrders.OffensiveCardToPlay != null;
        }
        else if (type == LoreCardBase.LoreCardPlayType.Defensive)
        {
            return _loreOrders.DefensiveCardToPlay != null;
        }
        else
        {
            return false;
        }
    }


    // clean all references when we're done using this data
    public void Reset()
	{
		Score = 0;

		if (_orders != null) {
			_orders.Clear();
			_orders = null;
		}

		if (_card != null)
		{
			// The card is restored to its start values before the reference is dropped, so Card is
			// null after Reset.
			_card.ResetToStartValues();
			_card = null;
		}

        if (_loreOrders != null)
        {
            _loreOrders.Reset();
            _loreOrders = null;
        }

    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.AppendLine(Card + (Card.IsForfeited ? " (Force March) " : string.Empty));
        sb.AppendLine(Score.ToString());

        if (_orders != null)
        {
            foreach (var o in _orders)
            {
                sb.AppendLine(string.Format("\t{0}", o));
            }
        }

        if (_loreOrders != null)
        {
            sb.AppendLine(_loreOrders.ToString());
        }

        return sb.ToString();
    }

    #region IComparable implementation

    /// <summary>
    /// Compares other against this, not this against other, so sorting runs in descending order.
    /// For example, with this.Score 2 and other.Score 5 the call returns 1, so the plan scored 2
    /// sorts after the plan scored 5.
    /// </summary>
    public int CompareTo(AIOrders other)
    {
        //sort descending
        return other.Score.CompareTo(Score);
    }

    #endregion

    public class UnitOrderAI
    {
        public UnitController UnitToMove;
        public HexController HexToMoveTo;
        /// <summary>
        /// Starts at float.MinValue, so an unscored order compares lower than any real score.
        /// </summary>
        public float Score = float.MinValue;
        public bool IsModifiedByLoreCard = false;
        public bool IsBonusOrder = false;
        public int EstimatedNumTargets = 0;

        public UnitOrderAI() { }

        public override string ToString()
        {
            return string.Format("{0} {1} -> {2}. ({3})", UnitToMove, UnitToMove.TurnStartHex, HexToMoveTo, Score);
        }
    }

    public class LoreOrderAI
    {
        LoreCardBase _offensiveCardToPlay;
        LoreCardBase _defensiveCardToPlay;

        public LoreCardBase OffensiveCardToPlay { get { return _offensiveCardToPlay; } }
        public LoreCardBase DefensiveCardToPlay { get { return _defensiveCardToPlay; } }
        public bool PlayOffensiveCard { get { return _offensiveCardToPlay != null; } }
        public bool PlayDefensiveCard { get { return _defensiveCardToPlay != null; } }
        /// <summary>
        /// Each read builds a new LoreOrderUnitTargets from the current card, so a WaitTime changed
        /// on one result is gone on the next read. A null card gives a null TargetUnit.
        /// </summary>
        public LoreOrderUnitTargets OffensiveTargetOrders { get { return new LoreOrderUnitTargets(_offensiveCardToPlay); } }
        public LoreOrderUnitTargets DefensiveTargetOrders { get { return new LoreOrderUnitTargets(_defensiveCardToPlay); } }

        public LoreOrderAI()
        { }

        /// <summary>
        /// Accepts only a non-null Offensive card, which replaces any earlier one. Any other card
        /// logs a warning and leaves both slots unchanged.
        /// </summary>
        public void AssignLoreCardOrder(LoreCardBase cardToPlay)
        {
            if (cardToPlay == null || cardToPlay.GetPlayType != LoreCardBase.LoreCardPlayType.Offensive)
            {
                DebugBehaviour.LogWarning("Trying to assign invalid lore card order");
                return;
            }

            if (cardToPlay.GetPlayType == LoreCardBase.LoreCardPlayType.Offensive)
            {
                _offensiveCardToPlay = cardToPlay;
            }
            else
            {
                _defensiveCardToPlay = cardToPlay;
            }

        }

        public void Reset()
        {
            // Cards that implement ILorePredetermine are reset before the references are cleared.
            // Other cards are only dropped.
            var lorePreDetermine = _offensiveCardToPlay as ILorePredetermine;
            if (lorePreDetermine != null)
            {
                lorePreDetermine.Reset();
            }

            lorePreDetermine = _defensiveCardToPlay as ILorePredetermine;
            if (lorePreDetermine != null)
            {
                lorePreDetermine.Reset();
            }

            _offensiveCardToPlay = null;
            _defensiveCardToPlay = null;

        }

        public override string ToString()
        {
            return string.Format("[LoreOrderAI: OffensiveCardToPlay={0}, DefensiveCardToPlay={1}]", OffensiveCardToPlay, DefensiveCardToPlay);
        }
    }

    /// <summary>
    /// The unit an ordered lore card is aimed at, read from the card's own target when asked, and
    /// how long the AI may look for that target before it gives up on the card.
    /// </summary>
    public class LoreOrderUnitTargets
    {
        public const float kDefaultWaitTime = 3f;

        public UnitController TargetUnit;
        public float WaitTime = kDefaultWaitTime;

        /// <summary>
        /// Only single-unit cards name a unit; for any other card TargetUnit stays null.
        /// </summary>
        public LoreOrderUnitTargets(LoreCardBase card)
        {
            ILoreTargetSingleUnit unitTargeter = card as ILoreTargetSingleUnit;
            if (unitTargeter != null)
            {
                TargetUnit = unitTargeter.Target;
            }
        }
    }
}
