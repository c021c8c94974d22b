using System.Collections;
using UnityEngine;

/// <summary>
/// The Armor <seealso cref="UnitController"/> ability script attached to units with the <see cref="UAD.UnitAbilitiesFlagsData"/> ability.
/// It helps prevent the amount of damage received in combat for the unit with it.
/// </summary>
public class UnitAbilityArmor : UnitAbilityBase
{
  public int ArmorLevel; //!< The specific amount of the damage that will be prevented for the enemy receiving the damage.

  private ModifierCombatDamageBlock _modDamageBlock;

  /// <inheritdoc/>
  public override string IconSpriteName { get { return "icon_Armor"; } }

  /// <inheritdoc/>
  public override string ModifierTitle { get { return string.Format(Localization.Get(Name), ArmorLevel); } }

  /// <inheritdoc/>
  public override string ModifierDescription { get { return string.Format(Localization.Get(Description), ArmorLevel); } }

  protected override void Initialize()
  {
    base.Initialize();
    AddNewModifier();
  }

  protected override void OnDestroy()
  {
    if (_unit != null)
      _unit.UnitCombatDone -= OnUnitCombatDone;

    // Unhooked before the base cleanup so a destroyed ability cannot still receive a combat-done
    // event; the _unit check covers an ability destroyed before Initialize ran.
    base.OnDestroy();
  }

  /// <inheritdoc/>
  public override bool WillHaveCombatEffect(CombatResults combat)
  {
    return _modDamageBlock != null && _modDamageBlock.HadEffect;
  }

  private void AddNewModifier()
  {
    // The block modifier is created once, when the ability initializes, and after each combat it
    // is refilled through Reset rather than replaced.
    _modDamageBlock = ModifierCombatDamageBlock.Create(_unit, ArmorLevel, this);
    AddModifier(_modDamageBlock);
  }

  /// <inheritdoc/>
  public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
  {
    if (combat == null)
      yield break;
    
    // Some graphical representation here including pips.
    var combatUI = GameUIManager.Instance.CombatArea;
    if (combatUI != null)
      combatUI.HighlightPipInDesiredDieResultResolution(combat, DieResult.Hit);
    EffectFactory.Create(EffectType.Armor1, combat.Defender.transform.position);
    yield return new WaitForSeconds(0.5f);

    if (_unit != null)
    {
      // Removing the handler before adding it keeps exactly one subscription when this effect is
      // shown several times before the combat ends.
      _unit.UnitCombatDone -= OnUnitCombatDone;
      _unit.UnitCombatDone += OnUnitCombatDone;
    }
  }

  private void OnUnitCombatDone(UnitController unit)
  {
    // Other units' combat-done events are ignored, so only this unit's own combat refills the
    // armor.
    if (_unit != null && unit == _unit)
    {
      _unit.UnitCombatDone -= OnUnitCombatDone;

      if (_modDamageBlock != null)
        _modDamageBlock.Reset(ArmorLevel);
    }
  }
}
