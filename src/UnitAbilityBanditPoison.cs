using System.Collections;
using UnityEngine;

/// <summary>
/// Ability that poisons enemy <see cref="UnitController"/> that's currently in combat with the unit with this ability.
/// The <see cref="UnitController"/> and be poisoned via a <see cref="CommandCardAttack"/> or responded for with a <see cref="CommandCardHeroic"/>.
/// The ability is added to the <seealso cref="UnitController"/> when present IF that unit possess the <see cref="UAD.UnitAbilitiesFlagsData"/> ability.
/// This poison ability will only take effect in combat on the unit that possesses it and will require a heroic result.
/// </summary>
public class UnitAbilityBanditPoison : UnitAbilityBase
{
  /// <inheritdoc/>
  public override string IconSpriteName { get { return "icon_PoisonBlade"; } }

  /// <inheritdoc/>
  public override bool WillHaveCombatEffect(CombatResults combat)
  {
    // Refuses to poison a defender that is already poisoned, so no second poison component can be
    // stacked on it.
    if (combat == null || !combat.IsValid())
      return false;

    // An already poisoned defender can't be poisoned again ;)
    ModifierStatusPoisoned poisoned = combat.Defender.gameObject.GetComponent<ModifierStatusPoisoned>();
    if (poisoned != null)
      return false;

    // Poison needs at least one heroic face in the roll; the number of heroic faces beyond one
    // makes no difference.
    return combat.GetDieFaceCount(DieResult.Heroic) > 0;
  }

  /// <inheritdoc/>
  public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
  {
    // Poisoned attack!
    combat.CombatAnimationDisplayed = true;

    EffectFactory.Create(EffectType.PoisonBlade, combat.Attacker.transform.position, Faction.Bandit);
    AudioController.Play(SoundHookID.Ability_BanditPoison);

    combat.Attacker.UnitView.SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Heroic, true);

    combat.CombatAnimationDisplayed = true;

    yield return new WaitForSeconds(1f);

    AudioController.Play(SoundHookID.Effect_Poison_Initial);
    EffectFactory.Create(EffectType.PoisonStart, combat.Defender.transform.position, Faction.Bandit);
    yield return new WaitForSeconds(1f);

    // The poison component is added only after both waits, so the status takes hold once its
    // visuals have finished playing.
    combat.Defender.gameObject.AddComponent<ModifierStatusPoisoned>();
  }

  protected override void Initialize()
  {
    base.Initialize();
    AddNewModifier();
  }

  private void AddNewModifier()
  {
    // Runs after damage, so the poison is applied once the combat damage has been dealt.
    ModifierCombatHeroicAbility mod = ModifierCombatHeroicAbility.Create(_unit, ModifierTiming.PostDamage, this);
    AddModifier(mod);
  }
}
