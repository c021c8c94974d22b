/*
 * Special card for up to two Daqan_RuneGolem units, each given a ModifierCombatDieQuantity created
 * with 3 that applies when the unit attacks.
 */
using UnityEngine;


public class CommandCardCrushingBlow : CommandCardSpecialBase
{
    //------------------------------------------------------------------------
    //      Methods
    //------------------------------------------------------------------------
    public override void Initialize(CommandCardType newType)
    {
        base.Initialize(newType);
        _maxUnitsActivated = 2;
    }

    protected override void ImpAddModifierForUnit(UnitController unitToModify)
    {
        // Tracked in _appliedMods so that cancelling the order destroys it.
        ModifierCombatDieQuantity mod = ModifierCombatDieQuantity.Create(unitToModify, 3, ModifierCombatType.WhenAttacker, this);
        _appliedMods.Add(mod);
    }

    protected override bool AllowUnitForActivation(UnitController unitToCheck)
    {
        return (unitToCheck.UnitData.UnitID == UnitData.UnitType.Daqan_RuneGolem);
    }
}
