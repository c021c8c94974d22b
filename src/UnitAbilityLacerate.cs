/*
 * A heroic ability whose modifier is timed after damage. When a combat has a heroic result and the
 * defender is not already bleeding, the display plays sound, the heroic animation and an effect on
 * the attacker. After half a second, it adds a ModifierStatusBleeding component to the defender.
 * That component being present is what stops the effect from applying again.
 */
using System.Collections;
using UnityEngine;

// Heroic ability.  
public class UnitAbilityLacerate : UnitAbilityBase
{
    public override string IconSpriteName
    {
        get { return "icon_Lacerate"; }
    }

    protected override void Initialize()
    {
        base.Initialize();
        AddNewModifier();
    }

    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        if(combat == null || !combat.IsValid())
        {
            return false;
        }

        // The bleeding check looks for the component on the defender's own game object, the same
        // place the display adds it.
        ModifierStatusBleeding bleedingMod = combat.Defender.GetComponent<ModifierStatusBleeding>();
        if(bleedingMod != null)
        {
            // Already bleeding, don't show effect again
            return false;
        }

        return HasHeroicResult(combat); // These results ignore heroic resurgence
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        // Now the still living unit bleeds
        AudioController.Play(SoundHookID.Ability_Lacerate);
        combat.Attacker.UnitView.SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Heroic, true);
        EffectFactory.Create(EffectType.Lacerate, combat.Attacker.transform.position, Faction.Uthuk);

        // The half-second wait lets the attacker's effect play before the bleeding starts on the
        // defender.
        yield return new WaitForSeconds(0.5f);

        EffectFactory.Create(EffectType.BleedingStart, combat.Defender.transform.position);
        // From here on, WillHaveCombatEffect finds this component, so later heroic results do not
        // add a second bleed.
        combat.Defender.gameObject.AddComponent<ModifierStatusBleeding>();
    }

    private void AddNewModifier()
    {
        ModifierCombatHeroicAbility heroicAbility = ModifierCombatHeroicAbility.Create(_unit, ModifierTiming.PostDamage, this);
        AddModifier(heroicAbility);
    }
}
