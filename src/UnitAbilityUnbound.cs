/// <summary>
/// Overrides only the icon name and the localized title and description.
/// </summary>
public class UnitAbilityUnbound : UnitAbilityBase
{
	public override string IconSpriteName { get { return "icon_Unbount"; } }
	public override string ModifierTitle { get { return Localization.Get("Ability_Unbound_Title"); } }
	public override string ModifierDescription { get { return Localization.Get("Ability_Unbound_Description"); } }
}
