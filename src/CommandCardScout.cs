/// <summary>
/// Special card that can never be exhausted and lets up to two units of any kind take orders, each
/// given a ModifierCombatNoAttack for the attacking side.
/// </summary>
public class CommandCardScout : CommandCardSpecialBase
{
    public override void Initialize(CommandCardType newType)
    {
        base.Initialize(newType);
        _canBeExhausted = false;
        _maxUnitsActivated = 2;
    }

    protected override void ImpAddModifierForUnit(UnitController unitToModify)
    {
        var mod = ModifierCombatNoAttack.Create(unitToModify, ModifierCombatType.WhenAttacker, this);
        _appliedMods.Add(mod);
    }

    //------------------------------------------------------------------------

    protected override bool AllowUnitForActivation(UnitController unitToCheck)
    {
        return true;
    }
}
