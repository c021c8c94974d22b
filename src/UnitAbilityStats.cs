/// <summary>
/// Only attaches a ModifierStatDummy to its unit at initialize, with this ability as its source.
/// </summary>
public class UnitAbilityStats : UnitAbilityBase
{
	public override string IconSpriteName { get { return "icon_CombatPercentages"; } }

	protected override void Initialize()
	{
		base.Initialize();

		ModifierStatDummy mod = ModifierStatDummy.Create(_unit, this);

		AddModifier(mod);
	}
}
