/// <summary>
/// Carries only RangeLevel, formatted into the localized Name and Description to build the modifier
/// title and description.
/// </summary>
public class UnitAbilityRanged : UnitAbilityBase
{
	public override string IconSpriteName { get { return "icon_Bullseye"; } }

	public int	RangeLevel;

	public override string ModifierDescription { get { return string.Format(Localization.Get(Description), RangeLevel); } }
	public override string ModifierTitle { get { return string.Format(Localization.Get(Name), RangeLevel); } }
}
