using System.Collections;
using UnityEngine;

/// <summary>
/// Ability that will amplify heroic results in combat by +1, where this ability is added if the unit possesses the <see cref="UAD.UnitAbilitiesFlagsData"/> ability.
/// There are two requirements for this ability:
/// 1) This unit must be the attacker unit.
/// 2) The defender unit must not be at full HP.
/// </summary>
public class UnitAbilityBloodthirst : UnitAbilityBase
{
  /// <inheritdoc/>
  public override string IconSpriteName { get { return "icon_Bloodthirst"; } }

  /// <inheritdoc/>
  public override bool WillHaveCombatEffect(CombatResults combat)
  {
    if (combat == null || !combat.IsValid())
      return false;

    var defenderData = combat.Defender.UnitData;
    // Applies only against a wounded defender, for example a defender at 3 of 4 HP; at 4 of 4 it
    // does not apply.
    return defenderData.CurrentHP < defenderData.MaxHP;
  }

  /// <inheritdoc/>
  public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
  {
    if (combat == null || !IsUnitValid() || combat.Defender == null || combat.Defender.UnitData.IsDead)
      yield break;

    var numDamage = combat.GetDieFaceCount(DieResult.Heroic);
    if (numDamage > 0)
    {
      AudioController.Play(SoundHookID.Ability_Bloodthirst);
      EffectFactory.Create(EffectType.Bloodthirst, _unit.transform.position, Faction.Uthuk);
      // Small delay then effect.
      yield return new WaitForSeconds(combat.Attacker.UnitView.SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Heroic, true)); // Just so we can get some frames in after animation.
      EffectFactory.Create(EffectType.ClawAttack, combat.Defender.transform.position);
      yield return new WaitForSeconds(0.25f);

      combat.DieResultProcessing = DieResult.Heroic;
      // Heroic face count becomes damage, passed as a negative value, so 2 heroic faces deal 2
      // damage.
      yield return StartCoroutine(DamageLogic.CoroutineCombatDamageSequence(-numDamage, combat));

      combat.CombatAnimationDisplayed = true;
    }
  }

  protected override void Initialize()
  {
    base.Initialize();
    // PreDamage timing, so this extra damage is applied before the normal combat damage.
    ModifierCombatHeroicAbility mod = ModifierCombatHeroicAbility.Create(_unit, ModifierTiming.PreDamage, this);
    AddModifier(mod);
  }
}
