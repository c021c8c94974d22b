/*
 * Standard card with three orders, each of which must go to a different unit type. Once a unit of
 * some type is ordered, every other unit of that type drops out of the activatable set. Cancelling
 * that order frees the type again, because the set is rebuilt from the current orders on every
 * call.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class CommandCardBattlelore : CommandCardBase
{
    int _qty;

    //------------------------------------------------------------------------
    //      Methods
    //------------------------------------------------------------------------

    public override void Initialize(CommandCardType newType)
    {
        base.Initialize(newType);
        _qty = 3;
    }

    protected override HashSet<UnitController> ImplGetActivatableUnits()
    {
        HashSet<UnitController> activatableUnits = new HashSet<UnitController>();
        if (ImplRemainingOrders() <= 0)
        {
            return activatableUnits;
        }

        // Built fresh from the current orders on each call.
        HashSet<UnitData.UnitType> unitTypes = GetOrderedUnitTypes();
        HashSet<UnitController> livingUnits = GameController.Instance.CurrentPlayer.GetAllUnits();
        if (livingUnits != null)
        {
            foreach (var unit in livingUnits)
            {
                if (!CanUnitBeActivated(unit))
                {
                    continue;
                }

                // E.g. after ordering one unit of type A and one of type B, only units of other
                // types remain, with one order left.
                if (unitTypes.Contains(unit.UnitData.UnitID))
                {
                    continue;
                }

                activatableUnits.Add(unit);
            }
        }

        return activatableUnits;
    }

    protected override int ImplRemainingOrders()
    {
        return _qty - _orders.Count;
    }

    protected override int ImplTotalNumOrders()
    {
        return _qty;
    }

    protected override void ImplRecalculateOrders()
    {
        
    }

    /// <summary>
    /// Collects the UnitID of every ordered unit; duplicate types collapse into one entry.
    /// </summary>
    private HashSet<UnitData.UnitType> GetOrderedUnitTypes()
    {
        HashSet<UnitData.UnitType> orderedTypes = new HashSet<UnitData.UnitType>();
        foreach (var order in _orders)
        {
           if (!orderedTypes.Contains(order.unit.UnitData.UnitID))
                {
                    orderedTypes.Add(order.unit.UnitData.UnitID);
                }
        }
        return orderedTypes;
    }
}
