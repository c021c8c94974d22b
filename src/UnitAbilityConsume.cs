using System.Collections;
using UnityEngine;

/// <summary>
/// Ability that will heal by 1 health when another <seealso cref="UnitController"/> dies in combat with the unit possessing ability
/// if this ability possesses the <see cref="UAD.UnitAbilitiesFlagsData"/> data.
/// </summary>
public class UnitAbilityConsume : UnitAbilityBase
{
  public override string IconSpriteName { get { return "icon_Consume"; } }

  public override bool WillHaveCombatEffect(CombatResults combat)
  {
    if (_unit == null || combat == null)
      return false;

    // A unit at full health gains nothing from Consume, so the effect is skipped.
    if (_unit.UnitData.CurrentHP >= _unit.UnitData.MaxHP)
      return false;

    // Check if we would have killed our opponent ;)
    UnitController attacker = combat.Attacker;
    UnitController defender = combat.Defender;

    if (attacker == null || defender == null)
    {
      DebugBehaviour.LogWarning("UnitAbilityDevour: Received invalid input");
      return false;
    }

    // Triggers when the opponent has died, whichever side this unit fought on.
    return (attacker == _unit && defender.UnitData.IsDead) || (defender == _unit && attacker.UnitData.IsDead);
  }

  public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
  {
    yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(transform.position, 0.7f));

    EffectFactory.Create(EffectType.RavosConsume, _unit.transform.position, Faction.Uthuk);
    AudioController.Play(SoundHookID.Ability_RavosConsume);
    yield return new WaitForSeconds(1.5f);

    yield return StartCoroutine(_unit.CoroutineHealUnit(1));
  }

  protected override void Initialize()
  {
    base.Initialize();
    AddNewModifier();
  }

  private void AddNewModifier()
  {
    // The modifier has no effect of its own and exists only to trigger this ability when combat is
    // done, whether this unit attacked or defended.
    ModifierCombatDummy mod = ModifierCombatDummy.Create(_unit, ModifierTiming.CombatDone, ModifierCombatType.WhenAttacker | ModifierCombatType.WhenDefender, this);
    AddModifier(mod);
  }
}
