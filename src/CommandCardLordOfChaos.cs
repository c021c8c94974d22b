/*
 * Special card for a single Uthuk_ChaosLord, which gets both a ModifierMovement and a
 * ModifierCombatMultiAttack from this card; both are tracked, so cancelling the order removes
 * both.
 */
using UnityEngine;


public class CommandCardLordOfChaos : CommandCardSpecialBase
{
    public override void Initialize(CommandCardType newType)
    {
        base.Initialize(newType);
        _maxUnitsActivated = 1;
    }

    protected override void ImpAddModifierForUnit(UnitController unitToModify)
    {
        _appliedMods.Add(ModifierMovement.Create(unitToModify, 1, -1, false, false, this));
        _appliedMods.Add(ModifierCombatMultiAttack.Create(unitToModify, 1, this));
    }

    protected override bool AllowUnitForActivation(UnitController unitToCheck)
    {
        return (unitToCheck.UnitData.UnitID == UnitData.UnitType.Uthuk_ChaosLord);
    }
}
