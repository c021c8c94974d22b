/*
 * A heroic ability that gives its unit a combat modifier timed just before retreats. When a combat
 * has a heroic result and the defender has the Infantry or Cavalry keyword, the display coroutine
 * plays sound, the effect and the heroic animation, and waits. Then, if the defender is still
 * alive, it runs the shared combat damage sequence for the number of heroic faces.
 * WillHaveCombatEffect decides whether the effect applies, and the coroutine checks it again
 * before doing anything.
 */
using System.Collections;
using UnityEngine;

// Heroic ability, for Khunar Barlumo.  
public class UnitAbilityDevour : UnitAbilityBase
{
    public override string IconSpriteName
    {
        get { return "icon_Devour"; }
    }
    
    protected override void Initialize()
    {
        base.Initialize();
        AddNewModifier();
    }

    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        return HasHeroicResult(combat) &&
               (combat.Defender != null) &&
               combat.Defender.UnitData.HasKeyword(UnitData.UnitKeyword.Infantry | UnitData.UnitKeyword.Cavalry);
    }

    /// <summary>
    /// The coroutine repeats the WillHaveCombatEffect test so it does nothing if it is called for a
    /// combat that does not qualify.
    /// </summary>
    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        if (!WillHaveCombatEffect(combat))
        {
            yield break;
        }

        AudioController.Play(SoundHookID.Ability_Devour);

        EffectFactory.Create(EffectType.Devour, transform.position);

        _unit.UnitView.SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Heroic, true);

        yield return new WaitForSeconds(1.25f);


        UnitController unitToDamage = combat.Defender;

        // The defender is checked again after the 1.25 second wait, since it may be gone or
        // already dead by then; in that case no damage is dealt.
        if((unitToDamage == null) || unitToDamage.UnitData.IsDead)
        {
            yield break;
        }

        EffectFactory.Create(EffectType.DevourHit, unitToDamage.transform.position, Faction.Uthuk);
        
        // Damage is passed as a negative number: two heroic faces send -2 into the damage
        // sequence.
        yield return StartCoroutine(DamageLogic.CoroutineCombatDamageSequence(
                         -combat.GetDieFaceCount(DieResult.Heroic), combat));

    }

    private void AddNewModifier()
    {
        ModifierCombatHeroicAbility heroicAbility = ModifierCombatHeroicAbility.Create(_unit, ModifierTiming.PreRetreat, this);
        AddModifier(heroicAbility);
    }
}
