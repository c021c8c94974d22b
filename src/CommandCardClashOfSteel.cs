/*
 * Special card that gives each ordered unit a ModifierCombatNoCounterAttacks for attacks. A unit
 * qualifies only if a hex one step from its turn-start hex holds a unit of another player.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class CommandCardClashOfSteel : CommandCardSpecialBase
{
    //------------------------------------------------------------------------
    //      Methods
    //------------------------------------------------------------------------

    protected override void ImpAddModifierForUnit(UnitController unitToModify)
    {
        _appliedMods.Add(ModifierCombatNoCounterAttacks.Create(unitToModify, ModifierCombatType.WhenAttacker, this));
    }

    protected override bool AllowUnitForActivation(UnitController unitToCheck)
    {
        int curPlayerID = GameController.Instance.CurrentPlayer.Data.ID;
        HexController startingHex = unitToCheck.TurnStartHex;
        // The filter keeps only neighboring hexes that hold a unit owned by a player other than
        // the current one; a single such hex is enough.
        HashSet<HexController> neighbors = HexBoard.GetNeighborHexes(startingHex, 1, (HexController hex) => {
            if (hex.Data.CurrentUnit != null && hex.Data.CurrentUnit.UnitData.PlayerID != curPlayerID)
            {
                return true;
            }
            return false;
        });

        if (neighbors.Count <= 0)
        {
            return false;
        }
        return true;
    }
}
