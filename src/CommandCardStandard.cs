/*
 * A command card with fixed order counts for the left, middle and right board lanes. Initialize
 * sets the counts from the card type. ImplRecalculateOrders replays the orders already issued to
 * work out how many each lane, and each pair of adjacent lanes, can still take.
 * ImplGetActivatableUnits uses the remaining single-lane counts to collect the current player's
 * activatable units in lanes that still have orders.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommandCardStandard : CommandCardBase
{
    /// <summary>
    /// Starting order counts per lane; the remaining counts below are recomputed from these.
    /// </summary>
    [SerializeField] private int _startLeft;
    [SerializeField] private int _startMiddle;
    [SerializeField] private int _startRight;

    private int _remainingLeft	 = 0;
    /// <summary>
    /// A shared budget for the left and middle lanes together; _remainingMidRight does the same for
    /// the middle and right lanes.
    /// </summary>
    private int _remainingMidLeft = 0;
    private int _remainingMid = 0;
    private int _remainingMidRight = 0;
    private int _remainingRight = 0;
	
    
    public int Left { get{return _startLeft; }}
	public int Middle { get{return _startMiddle; }}
	public int Right { get{return _startRight; }}

	public override void Initialize(CommandCardType initializedType)
    {
		base.Initialize(initializedType);

        // Types not listed keep zero in every lane; CC_121, for example, sets one left, two middle
        // and one right.
        _startLeft = _startMiddle = _startRight = 0;

        switch (_typeID)
        {
            case CommandCardType.CC_002: _startRight = 2; break;
            case CommandCardType.CC_003: _startRight = 3; break;
            case CommandCardType.CC_012: _startMiddle = 1; _startRight = 2; break;
            case CommandCardType.CC_020: _startMiddle = 2; break;
            case CommandCardType.CC_030: _startMiddle = 3; break;

            case CommandCardType.CC_111: _startLeft = 1; _startMiddle = 1; _startRight = 1; break;
            case CommandCardType.CC_121: _startLeft = 1; _startMiddle = 2; _startRight = 1; break;

            case CommandCardType.CC_200: _startLeft = 2; break;
            case CommandCardType.CC_202: _startLeft = 2; _startRight = 2; break;
            case CommandCardType.CC_210: _startLeft = 2; _startMiddle = 1; break;
            case CommandCardType.CC_300: _startLeft = 3; break;
        }
    	
    	ResetToStartValues();
    }
    protected override HashSet<UnitController> ImplGetActivatableUnits()
    {
        // Only the three single-lane counts decide which lanes are searched; the pair budgets act
        // through the fixup in ImplRecalculateOrders.
        return GetLanedActivatableUnits(_remainingLeft, _remainingMid, _remainingRight);
    }

    public static HashSet<UnitController> GetLanedActivatableUnits(int remainingLeft, int remainingMid, int remainingRight)
    {
        //get list of hexes in lanes to search
        HashSet<HexController> hexesToSearch = new HashSet<HexController>();

        if (remainingLeft > 0) { hexesToSearch.UnionWith(HexBoard.GetAllHexesInSection(HexBoard.HexSection.Left)); }
        if (remainingMid > 0) { hexesToSearch.UnionWith(HexBoard.GetAllHexesInSection(HexBoard.HexSection.Mid)); }
        if (remainingRight > 0) { hexesToSearch.UnionWith(HexBoard.GetAllHexesInSection(HexBoard.HexSection.Right)); }

        //search for and add valid units to return array
        HashSet<UnitController> retval = null;
        HexData hexDataToTest = null;
        UnitData unitDataToTest = null;
        int currentPlayerID = GameController.Instance.CurrentPlayer.Data.ID;

        foreach (HexController h in hexesToSearch)
        {
            if (h == null) { continue; }

            hexDataToTest = h.Data;

            if (hexDataToTest == null || hexDataToTest.CurrentUnit == null) { continue; }//there is no unit here

            unitDataToTest = hexDataToTest.CurrentUnit.UnitData;

            //is unit valid to be commanded?
            if (CanUnitBeActivated(hexDataToTest.CurrentUnit) == false) { continue; }
            // Only units owned by the player whose turn it is can be commanded.
            if (currentPlayerID != unitDataToTest.PlayerID) { continue; }//this unit does not belong to current command card's player;

            // The set is created for the first unit that qualifies, so the method returns null,
            // not an empty set, when none does.
            if (retval == null) { retval = new HashSet<UnitController>(); }

            retval.Add(hexDataToTest.CurrentUnit);
        }

        return retval;
    }

	protected override int ImplRemainingOrders()
	{
        // Issued orders count against the card's total; CC_121 with three orders has 4 - 3 = 1
        // left.
        return _startLeft + _startMiddle + _startRight - _orders.Count;
	}

    protected override int ImplTotalNumOrders()
    {
        return _startLeft + _startMiddle + _startRight;
    }

	protected override void ImplRecalculateOrders()
    {
        _remainingLeft = _startLeft;
        _remainingMid = _startMiddle;
        _remainingRight = _startRight;
        _remainingMidLeft = _startLeft + _startMiddle;
        _remainingMidRight = _startRight + _startMiddle;

        //apply used orders to dynamic ordering structure
        foreach (CommandOrder o in _orders)
        {
            // As the counters they reduce show, masks 1, 2 and 4 stand for single lanes, and 3 and
            // 6 stand for the left-middle and middle-right pairs; other mask values change
            // nothing.
            if (o.sectionMask == 3)
            {
                //reduce remaining orders in applicable lanes for this command order

                if (_remainingLeft == 0) { _remainingMid--; }//if we are trying to add an order to a lane that has no command in it, then it also counts against mid counter

                _remainingMidLeft--;
            }
            else if (o.sectionMask == 6)
            {
                if (_remainingRight == 0) { _remainingMid--; }

                _remainingMidRight--;
            }
            else if (o.sectionMask == 1)
            {
                _remainingLeft--;
                _remainingMidLeft--;
            }
            else if (o.sectionMask == 2)
            {
                _remainingMid--;
                _remainingMidLeft--;
                _remainingMidRight--;
            }
            else if (o.sectionMask == 4)
            {
                _remainingRight--;
                _remainingMidRight--;
            }
        }

        //Post Fixup to account for checks that cross lanes - modifies numbers for other commands that were already made!
        if (_remainingMidLeft <= 0)
        {
            // Trace CC_121 with orders of mask 1, 3 and 3: left drops to 0, then each pair order
            // takes one from middle and from the left pair, leaving both at 0. This branch then
            // closes the left and middle lanes, and only the right lane, still at 1, stays open.
            _remainingMidRight -= _remainingMid;
            _remainingLeft = _remainingMid = 0;
        }
        if (_remainingMidRight <= 0)
        {
            _remainingMidLeft -= _remainingMid;
            _remainingRight = _remainingMid = 0;

            if (_remainingMidLeft <= 0) { _remainingLeft = 0; }
        }

        // Once the card's total is used, every lane closes whatever the per-lane arithmetic left.
        if(ImplRemainingOrders() <= 0)
        {
            _remainingLeft = 0;
            _remainingMidLeft = 0;
            _remainingMid = 0;
            _remainingMidRight = 0;
            _remainingRight = 0;
        }
	}
}
