/*
 * Special card for up to three units with the Cavalry keyword, each given a
 * ModifierCombatDieQuantity created with 1 for attacks.
 */
using UnityEngine;


public class CommandCardMountedCharge : CommandCardSpecialBase
{
    //------------------------------------------------------------------------
    //      Methods
    //------------------------------------------------------------------------

    public override void Initialize(CommandCardType newType)
    {
        base.Initialize(newType);
        _maxUnitsActivated = 3;
    }

    protected override void ImpAddModifierForUnit(UnitController unitToModify)
    {
        // Tracked in _appliedMods so that cancelling the order destroys it again.
        ModifierCombatDieQuantity mod = ModifierCombatDieQuantity.Create(unitToModify, 1, ModifierCombatType.WhenAttacker, this);
        _appliedMods.Add(mod);
    }

    protected override bool AllowUnitForActivation(UnitController unitToCheck)
    {
        return unitToCheck.UnitData.HasKeyword(UnitData.UnitKeyword.Cavalry);
    }
}
