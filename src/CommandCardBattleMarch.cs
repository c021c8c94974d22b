/*
 * Standard card that orders up to three of the current player's units, skipping any unit that is
 * weak or fails CanUnitBeActivated; recalculation does nothing.
 */
using UnityEngine;

using System.Collections.Generic;

public class CommandCardBattleMarch : CommandCardBase
{
    int _qty;

    public override void Initialize(CommandCardType newType)
    {
        base.Initialize(newType);
        _qty = 3;
    }

    protected override HashSet<UnitController> ImplGetActivatableUnits()
    {
        HashSet<UnitController> activatableUnits = new HashSet<UnitController>();
        // After the third order, 3 - 3 = 0, so an empty set comes back.
        if (ImplRemainingOrders() <= 0)
        {
            return activatableUnits;
        }

        HashSet<UnitController> livingUnits = GameController.Instance.CurrentPlayer.GetAllUnits();
        if (livingUnits != null)
        {
            foreach (var unit in livingUnits)
            {
                if (!CanUnitBeActivated(unit))
                {
                    continue;
                }

                // Weak units are left out even when they are otherwise activatable.
                if (unit.IsWeak)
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
