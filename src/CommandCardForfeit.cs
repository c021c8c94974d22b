/*
 * Card of the forfeit type itself: one order, never exhaustible, usable on any orderable unit of
 * the current player that passes CanUnitBeActivated.
 */
using UnityEngine;

using System.Collections.Generic;

public class CommandCardForfeit : CommandCardBase
{
    int _qty;

    public override void Initialize(CommandCardType newType)
    {
        base.Initialize(newType);
        _qty = 1;
        _canBeExhausted = false;
    }

    protected override HashSet<UnitController> ImplGetActivatableUnits()
    {
        HashSet<UnitController> activatableUnits = new HashSet<UnitController>();
        if (ImplRemainingOrders() <= 0)
        {
            return activatableUnits;
        }

        // Starts from GetOrderableUnits, unlike the base class's forfeited path, which starts from
        // all units.
        HashSet<UnitController> livingUnits = GameController.Instance.CurrentPlayer.GetOrderableUnits();
        if (livingUnits != null)
        {
            foreach (var unit in livingUnits)
            {
                if (!CanUnitBeActivated(unit))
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
}
