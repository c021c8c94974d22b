/// <summary>
/// Special card for up to two Cavalry units, each given a ModifierMovement and a
/// ModifierCombatDieQuantity for attacks; both are tracked, so cancelling the order removes both.
/// </summary>
public class CommandCardPredator : CommandCardSpecialBase
{
    public override void Initialize(CommandCardType newType)
    {
        base.Initialize(newType);
        _maxUnitsActivated = 2;
    }

    //------------------------------------------------------------------------
    //      Methods
    //------------------------------------------------------------------------

    protected override void ImpAddModifierForUnit(UnitController unitToModify)
    {
        _appliedMods.Add(ModifierMovement.Create(unitToModify, 1, -1, false, false, this));
        _appliedMods.Add(ModifierCombatDieQuantity.Create(unitToModify, 1, ModifierCombatType.WhenAttacker, this));
    }

    protected override bool AllowUnitForActivation(UnitController unitToCheck)
    {
        return unitToCheck.UnitData.HasKeyword(UnitData.UnitKeyword.Cavalry);
    }
}
