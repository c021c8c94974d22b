/*
 * Keeps the shared order bookkeeping for command cards. A card holds a list of orders, each
 * pairing a unit with a section mask, and subclasses supply how many orders are allowed, which
 * units may take one and any recalculation after a change. IssueOrder and CancelOrder edit the
 * list and then call RecalculateOrders, while ResetToStartValues cancels every order and clears
 * the forfeit flag. After ForfeitCard, the title, description, image, totals and activatable units
 * come from the single-order forfeit rules instead of the subclass. Static helpers map card types
 * to flipped types, type ranges, image paths and localization keys.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public abstract class CommandCardBase : MonoBehaviour
{
    /// <summary>
    /// One issued order: the unit, plus the board section mask of the hex where that unit started
    /// the turn, captured when the order is issued.
    /// </summary>
    public class CommandOrder
    {
        public UnitController unit;
        public byte sectionMask;
    }

    protected const string kCommandCardElement = "CC";
    protected const string kCardUIDElement = "UID";
    protected const string kCardTypeElement = "Type";

    /// <summary>
    /// Order limit while the card is forfeited; it replaces the subclass's own total.
    /// </summary>
    private const int kNumOrdersForForfeit = 1;

    private bool _isClone = false;

    [SerializeField] protected CommandCardType _typeID;

    /// <summary>
    /// Holds at most one order per unit, since IssueOrder skips units that are already ordered.
    /// </summary>
    protected List<CommandOrder> _orders = new List<CommandOrder>();

    private bool _isForfeited = false;

    [SerializeField] private bool _exhausted = false;
    [SerializeField] protected bool _canBeExhausted = true;

    /// <summary>
    /// Plays since ResetCommandCardJustPlayed: each time the card gets its first order after a
    /// reset counts as one play.
    /// </summary>
    private int _numberOfTimesPlayed = 0;

    //------------------------------------------------------------------------
    //      Properties
    //------------------------------------------------------------------------

    public CommandCardType TypeID
    {
        get { return _typeID; }
    }

    [SerializeField]
    public string BigImageResourcePath
    {
        get
        {
            if (IsForfeited)
            {
                return GetMainImageResourcePath(CommandCardType.CC_Forfeit);
            }
            return GetMainImageResourcePath(_typeID);
        }
    }

    public bool IsForfeited
    {
        get
        {
            // True after ForfeitCard or when the card's type is CC_Forfeit itself; the order
            // counts and titles below check only the flag.
            return (_isForfeited || (_typeID == CommandCardType.CC_Forfeit));
        }
    }

    public int RemainingOrders
    {
        get
        {
            if (_isForfeited)
            {
                // Counts every order in the list, including any issued before the forfeit: 1 with
                // no orders, 0 after one.
                return kNumOrdersForForfeit - _orders.Count;
            }
            return ImplRemainingOrders();
        }
    }

    public string Title
    {
        get
        {
            if (_isForfeited)
            {
                return GetLocalizedCCName(CommandCardType.CC_Forfeit);
            }
            return GetLocalizedCCName(_typeID);
        }
    }

    public string Description
    {
        get
        {
            if (_isForfeited)
            {
                return GetLocalizedCCDescription(CommandCardType.CC_Forfeit);
            }
            return GetLocalizedCCDescription(_typeID);
        }
    }

    public int TotalOrders
    {
        get
        {
            if (_isForfeited)
            {
                return kNumOrdersForForfeit;
            }
            return ImplTotalNumOrders();
        }
    }

    public bool IsExhausted
    {
        get { return _exhausted; }
        set { _exhausted = value; }
    }
    
    public bool CanBeExhausted
    {
        get { return _canBeExhausted; }
        set { _canBeExhausted = value; }
    }

    public int NumberOfTimesPlayed
    {
        get { return _numberOfTimesPlayed; }
    }

    /// <summary>
    /// Read by the forfeit path to decide whether the single forfeit order is used up.
    /// </summary>
    public virtual int NormalOrderedCount
    {
        get
        {
            return _orders.Count;
        }
    }

    //------------------------------------------------------------------------
    //      Methods
    //------------------------------------------------------------------------

    public virtual void ForfeitCard()
    {
        // From now until ResetToStartValues clears the flag, order limits and activatable units
        // follow the forfeit rules; existing orders are kept.
        _isForfeited = true;
    }

    protected abstract HashSet<UnitController> ImplGetActivatableUnits();
    protected abstract void ImplRecalculateOrders();
    protected abstract int ImplRemainingOrders();
    protected abstract int ImplTotalNumOrders();

    public bool IsClone
    {
        get { return _isClone; }
    }

    public virtual void Initialize(CommandCardType newType)
    {
        _typeID = newType;
        // Names the GameObject after the enum value, e.g. CC_002.
        name = newType.ToString();
    }

    public virtual void ResetToStartValues()
    {
        // Cleared first so that the RecalculateOrders calls below reach the subclass again.
        _isForfeited = false;

        var units = GetOrderedUnits();
        // GetOrderedUnits is virtual, so an override may return null; the orders are then left as
        // they are.
        if (units == null)
        {
            return;
        }

        foreach (var unit in units)
        {
            // CancelOrder is virtual, so subclasses undo their per-unit effects here; the loop
            // walks a separate list, so removing orders does not disturb it.
            CancelOrder(unit);
        }
        // Also drops any order whose unit is null, which GetOrderedUnits skipped.
        _orders.Clear();

        RecalculateOrders();
    }

    public HashSet<UnitController> GetActivatableUnits()
    {
        // Null marks an exhausted card, whereas the subclasses return an empty set when they are
        // merely out of orders.
        if (IsExhausted)
        {
            return null;
        }

        if (_isForfeited)
        {
            return ForfeitedGetActivatableUnits();
        }
        return ImplGetActivatableUnits();
    }

    private HashSet<UnitController> ForfeitedGetActivatableUnits()
    {
        // Once one order has been issued, the forfeited card offers no more units.
        if (NormalOrderedCount >= kNumOrdersForForfeit)
        {
            return null;
        }

        var allUnits = GameController.Instance.CurrentPlayer.GetAllUnits();
        if (allUnits == null)
        {
            return null;
        }
        // Any living unit not yet activated qualifies; this path checks neither orderability nor
        // the subclass's own unit filter.
        return new HashSet<UnitController>(allUnits.Where(unit => (!unit.IsActivated && !unit.UnitData.IsDead)));
    }

    public virtual void IssueOrder(UnitController unitToOrder)
    {
        // Null or already ordered units are ignored, so a unit never holds two orders on the same
        // card.
        if (unitToOrder == null || IsOrdered(unitToOrder))
        {
            return;
        }

        CommandOrder newOrder = new CommandOrder
        {
            sectionMask = HexBoard.GetSectionMaskForHex(unitToOrder.TurnStartHex.Data),
            unit = unitToOrder
        };

        // Only the first order after the list was empty counts as a play: issue two orders, cancel
        // both, then issue again, and the count is 2.
        if (_orders.Count == 0)
        {
            _numberOfTimesPlayed++;
        }
        _orders.Add(newOrder);

        RecalculateOrders();
    }

    public void ResetCommandCardJustPlayed()
    {
        _numberOfTimesPlayed = 0;
    }

    public virtual void CancelOrder(UnitController unitToCancel)
    {
        CommandOrder orderToCancel = GetOrder(unitToCancel);
        if (orderToCancel != null)
        {
            _orders.Remove(orderToCancel);
            // Recalculation runs only when an order was actually removed.
            RecalculateOrders();
        }
    }

    public virtual List<UnitController> GetOrderedUnits()
    {
        List<UnitController> units = new List<UnitController>();
        foreach (var order in _orders)
        {
            if (order.unit != null)
            {
                units.Add(order.unit);
            }
        }
        return units;
    }

    protected virtual void RecalculateOrders()
    {
        // While the card is forfeited, the subclass's recalculation is skipped.
        if (!_isForfeited)
        {
            ImplRecalculateOrders();
        }
    }

    protected static bool CanUnitBeActivated(UnitController unit)
    {
        // A unit fails if it is null, has no data, is dead, is not orderable or has already
        // activated.
        if (unit == null || unit.UnitData == null || unit.UnitData.IsDead || !unit.UnitData.IsOrderable || unit.IsActivated)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Null-safe way for subclass code to trigger recalculation on another card instance.
    /// </summary>
    protected static void RecalculateOrders(CommandCardBase card)
    { 
        if (card != null)
        {
            card.RecalculateOrders();
        }
    }

    private bool IsOrdered(UnitController unit)
    {
        if (unit == null)
        {
            return false;
        }
        return GetOrder(unit) != null;
    }

    private CommandOrder GetOrder(UnitController unitToFind)
    {
        if (unitToFind == null)
        {
            return null;
        }

        foreach (var order in _orders)
        {
            // Compared by reference; the first match is returned, and IsOrdered prevents a second
            // match from existing.
            if (order.unit == unitToFind)
            {
                return order;
            }
        }
        return null;
    }

    /// <summary>
    /// Swaps each listed pair in both directions, so flipping twice returns the original type; any
    /// unlisted type comes back unchanged.
    /// </summary>
    public static CommandCardType GetFlippedCCType(CommandCardType type)
    {
        switch (type)
        {
            case CommandCardType.CC_002:
                {
                    return CommandCardType.CC_200;
                }
            case CommandCardType.CC_200:
                {
                    return CommandCardType.CC_002;
                }

            case CommandCardType.CC_003:
                {
                    return CommandCardType.CC_300;
                }
            case CommandCardType.CC_300:
                {
                    return CommandCardType.CC_003;
                }

            case CommandCardType.CC_012:
                {
                    return CommandCardType.CC_210;
                }
            case CommandCardType.CC_210:
                {
                    return CommandCardType.CC_012;
                }

            default:
                {
                    return type;
                }
        }
    }

    /// <summary>
    /// These range checks rely on the enum order: standard types, then STD_END, then special
    /// types, then SPEC_END, then scout types, then SCOUT_END. The marker values themselves
    /// fall in no range.
    /// </summary>
    public static bool IsTypeIDStandard(CommandCardType type)
    {
        return type < CommandCardType.STD_END;
    }
    
    public static bool IsTypeIDSpecial(CommandCardType type)
    {
        return (type < CommandCardType.SPEC_END && type > CommandCardType.STD_END);
    }
    public static bool IsTypeIDScout(CommandCardType type)
    {
        return (type < CommandCardType.SCOUT_END && type > CommandCardType.SPEC_END);
    }

    public static string GetMainImageResourcePath(CommandCardType type)
    {
        // Puts the enum name into the resource path, e.g. CC_003 gives "Commands/CC_003".
        string resPath = string.Format("Commands/{0}", type);
        return resPath;
    }

    public static string GetLocalizedCCName(CommandCardType type)
    {
        // The localization key is the enum name plus "_Title", e.g. "CC_012_Title".
        return Localization.Get(string.Format("{0}_Title", type));
    }
    public static string GetLocalizedCCDescription(CommandCardType type)
    {
        // The wording depends on the current player, not on the card's owner: when that player is
        // an enemy of the local player, the "_Desc_Enemy" key is used.
        if (GameController.Instance.CurrentPlayer.IsEnemyToLocalPlayer)
        {
            return Localization.Get(string.Format("{0}_Desc_Enemy", type));
        }
        return Localization.Get(string.Format("{0}_Desc", type));
    }
}
