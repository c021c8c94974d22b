using System.Linq;
using UnityEngine;

/// <summary>
/// This ability makes combat die modifiers that come from a forest apply to the Bandit <see cref="UnitController"/>
/// when it is the defender. This ability is added when present to the <see cref="UnitController"/> IF it possesses
/// the <see cref="UAD.UnitAbilitiesFlagsData"/> ability.
/// </summary>
public class UnitAbilityBanditForest : UnitAbilityBase
{
  /// <inheritdoc/>
  public override string IconSpriteName { get { return "icon_GuerrillaTactics"; } }

  protected override void OnDestroy()
  {
    base.OnDestroy();

    // Runs after base.OnDestroy and assumes Initialize has already set _unit.
    _unit.ModifierWasAdded -= OnModifierAdded;
  }

  protected override void Initialize()
  {
    base.Initialize();

    _unit.ModifierWasAdded += OnModifierAdded;
  }

  private void OnModifierAdded(IModifierTarget targetUnit, ModifierBase addedModifier)
  {
    // Only a CombatDieMax modifier that comes from the Forest is changed.
    ModifierCombatDieMax changedModifier = addedModifier as ModifierCombatDieMax;
    if (changedModifier == null)
      return;

    // Only forest die-maximum modifiers are changed; terrain modifiers from any other source keep
    // their combat side.
    if (!(changedModifier.Source is TerrainForest))
      return;

    // Made this a valid modifier ;)
    changedModifier.CombatSide = ModifierCombatType.WhenDefender;
  }

}
