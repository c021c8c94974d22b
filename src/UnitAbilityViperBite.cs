/*
 * Heroic ability that, against a defender not already poisoned, plays an effect and sound, fires
 * the attacker's projectiles at the defender, waits for their hits, then adds poison and marks the
 * combat animation as shown. Hits are counted down through a shared field, which is reset after
 * each wait.
 */
using UnityEngine;
using System.Collections;


public class UnitAbilityViperBite : UnitAbilityBase {
    /// <summary>
    /// Raised once per projectile origin and lowered on each hit; the wait loop ends when it
    /// reaches 0 or after 2 seconds.
    /// </summary>
    private int numProjectilesWait;

    public override string IconSpriteName { get { return "icon_VipersBite"; } }

    public override bool WillHaveCombatEffect(CombatResults combat) {
        if (combat == null || !combat.IsValid()) return false;
        // A defender that already has the poison component gets no effect, so this ability does
        // not add poison twice.
        if (combat.Defender.GetComponent<ModifierStatusPoisoned>() != null) return false;        
        return HasHeroicResult(combat);
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat) {
        EffectFactory.Create(EffectType.ViperBite, combat.Attacker.transform.position, Faction.Uthuk);
        AudioController.Play(SoundHookID.Ability_ViperBite);

        //  play projectile fire/attack effect
        ProjectileOrigin[] projectileOrigins = combat.Attacker.GetComponentsInChildren<ProjectileOrigin>(false);
        foreach(ProjectileOrigin toAddEvent in projectileOrigins) {
            numProjectilesWait++;
            toAddEvent.Initialize(combat.Defender.transform.position);
            toAddEvent.FiredProjectile += AddEmitterToProjectile;
            toAddEvent.ProjectileHit += ProjectileHit;
        }

        combat.Attacker.UnitView.SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Heroic, true);

        //  wait for the projectiles to finish, but stop waiting after 2 seconds
        float timeStart = Time.time;
        while (numProjectilesWait > 0 && Time.time - timeStart < 2.0f) yield return null;

        // Reset in case the 2-second timeout ended the wait with hits outstanding, so the next use
        // starts from zero.
        numProjectilesWait = 0;

        //  start the poison effect
        AudioController.Play(SoundHookID.Effect_Poison_Initial);
        EffectFactory.Create(EffectType.PoisonStart, combat.Defender.transform.position);
        yield return new WaitForSeconds(1.0f);
        yield return null;

        combat.Defender.gameObject.AddComponent<ModifierStatusPoisoned>();

        //  we are playing the effect
        combat.CombatAnimationDisplayed = true;

        // Handlers are removed at the end so a later use does not find this use's handlers still
        // attached.
        foreach(ProjectileOrigin toAddEvent in projectileOrigins) {
            toAddEvent.FiredProjectile -= AddEmitterToProjectile;
            toAddEvent.ProjectileHit -= ProjectileHit;
        }
    }

    protected override void Initialize() {
        base.Initialize();

        AddNewModifier();
    }

    #region private functions

    //  called when a projectile has hit something
    private void ProjectileHit(Projectile hitProjectile) {
        numProjectilesWait--;
    }
    
    private void AddEmitterToProjectile(Projectile newProjectile) {
        EffectBase newBase = EffectFactory.Create(EffectType.ViperBiteAttack);
        FENVIBEXTools.ParentObject(newProjectile.gameObject, newBase.gameObject);
    }

    private void AddNewModifier() {
        // Registers a PostDamage heroic-ability modifier for this unit.
        ModifierCombatHeroicAbility newMod = ModifierCombatHeroicAbility.Create(_unit, ModifierTiming.PostDamage, this);
        AddModifier(newMod);
    }
#endregion
}
