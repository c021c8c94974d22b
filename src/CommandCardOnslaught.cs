/// <summary>
/// Special card for up to three units that carry both the Infantry and the Melee keyword, each
/// given a ModifierMovement from this card that is tracked in _appliedMods, so cancelling the order
/// destroys it.
/// </summary>
public class CommandCardOnslaught : CommandCardSpecialBase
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
        ModifierMovement mod = ModifierMovement.Create(unitToModify, 1, -1, false, false, this);
        _appliedMods.Add(mod);
    }

    protected override bool AllowUnitForActivation(UnitController unitToCheck)
    {
        return (unitToCheck.UnitData.HasKeyword(UnitData.UnitKeyword.Infantry)
            && unitToCheck.UnitData.HasKeyword(UnitData.UnitKeyword.Melee));
    }
}
