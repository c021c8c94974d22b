/*
 * A special card that activates at most two units, accepts only flying units, and gives each
 * activated unit a movement modifier recorded in _appliedMods.
 */
using UnityEngine;

public class CommandCardTakeToTheSkies : CommandCardSpecialBase
{
	public override void Initialize(CommandCardType newType)
    {
		base.Initialize(newType);
		
		_maxUnitsActivated = 2;
	}

    protected override void ImpAddModifierForUnit(UnitController unitToModify)
    {
        ModifierMovement modMove = ModifierMovement.Create(unitToModify, 16, -1, false, false, this);

        _appliedMods.Add(modMove);
    }

    protected override bool AllowUnitForActivation(UnitController unitToCheck)
    {
        return unitToCheck.IsFlying;
    }
}
