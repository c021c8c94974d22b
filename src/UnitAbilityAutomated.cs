/// <summary>
/// The Automated <seealso cref="UnitController"/> ability script attached to units with the <see cref="UAD.UnitAbilitiesFlagsData"/> ability.
/// This defines if the unit can be activated automatically through commands why should not activate it.
/// </summary>
public class UnitAbilityAutomated : UnitAbilityBase
{
  /// <inheritdoc/>
  public override string IconSpriteName { get { return "icon_Autonomous"; } }
}
