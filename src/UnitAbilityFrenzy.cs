/*
 * A heroic ability whose modifier is timed before retreats. When the roll shows heroic faces, the
 * display coroutine spends that many of the attacker's own models, shown with particle bursts,
 * camera shake and the heroic animation. It applies that damage to the attacker and then deals the
 * same amount to the defender through the shared combat damage sequence. A callback is passed to
 * that sequence, and it spawns a particle on each spawn component the sequence hands it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Heroic ability, for Khunar Barlumo.  
public class UnitAbilityFrenzy : UnitAbilityBase
{
    public override string IconSpriteName
    {
        get { return "icon_Frenzy"; }
    }
    
    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        if(combat == null || !combat.IsValid())
        {
            return false;
        }
         
        return combat.GetDieFaceCount(DieResult.Heroic) > 0; // These results ignore heroic resurgence
    }
    
    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        // Without a valid unit, a combat or a defender, nothing is shown and no damage happens.
        if(combat == null || !IsUnitValid() || (combat.Defender == null))
        {
            yield break;
        }

        // Dead units cannot get hurt
        if (combat.Defender.UnitData.IsDead)
        {
            yield break;
        }

        // The heroic face count is the damage dealt to both sides. For example, 3 heroic faces
        // give numDamage 3.
        int numDamage = combat.GetDieFaceCount(DieResult.Heroic);
        if(numDamage > 0)
        {
            AudioController.Play(SoundHookID.Ability_Frenzy);

            // Spawn effect on unit. it will move to the enemy
            EffectFactory.Create(EffectType.Frenzy, combat.Attacker.transform.position, Faction.Uthuk);


            // Show animal death
            List<UnitSingleAnimController> attackerModels =
                combat.Attacker.UnitView.GetComponent<UnitViewSquad>().GetNextUnits(Mathf.Min(numDamage, combat.Attacker.UnitData.CurrentHP));

            // The number of models is capped by current HP. With 3 heroic faces and 2 HP left,
            // only 2 models are picked; null entries and missing components are skipped.
            if(attackerModels != null)
            {
                for(int i = 0; i < attackerModels.Count; i++)
                {
                    if(attackerModels[i] != null)
                    {
                        UnitSingleEffectsSpawn particleSpawner = attackerModels[i].GetComponent<UnitSingleEffectsSpawn>();
                        if(particleSpawner != null)
                        {
                            particleSpawner.SpawnSpecialParticles(EffectType.FrenzyDeath);
                        }

                        // The shake runs once for each model picked, not once per effect.
                        CameraController.Instance.ShakeCamera(0.04f, 0.4f);
                    }
                }
            }

            // Make the animal jump because they're epileptic!
            yield return new WaitForSeconds(combat.Attacker.UnitView.SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Heroic, true));

            // Damage after animation
            yield return StartCoroutine(combat.Attacker.CoroutineApplyDamage(-numDamage));
        
            // Delay the main damage for a bit so the player takes note of the # of damage dealt.
            yield return new WaitForSeconds(0.5f);

            // Continue the combat damage after this affect completes
            combat.DieResultProcessing = DieResult.Heroic;
            // DieResultProcessing is set to Heroic just before this call, so the sequence treats
            // these as heroic results. The amount is negative: 3 faces pass -3 to the attacker and
            // -3 here.
            yield return StartCoroutine(DamageLogic.CoroutineCombatDamageSequence(
                                                    -numDamage,
                                                    combat,
                                                    (spawnComp) => SpawnFrenzyParticleOnUnit(spawnComp.gameObject)));

        }
        // end if numDamage > 0
    }


    protected override void Initialize()
    {
        base.Initialize();
        
        ModifierCombatHeroicAbility heroicAbility = ModifierCombatHeroicAbility.Create(_unit, ModifierTiming.PreRetreat, this);
        AddModifier(heroicAbility);
    }
    
    private void SpawnFrenzyParticleOnUnit(GameObject targetUnit)
    {
        // The particle component is searched among child objects too; units without one get no
        // particle.
        UnitSingleEffectsSpawn particleComp = targetUnit.GetComponentInChildren<UnitSingleEffectsSpawn>();
        if(particleComp != null)
        {
            particleComp.SpawnSpecialParticles(EffectType.FrenzyDeathEnemy);
        }
    }
}
