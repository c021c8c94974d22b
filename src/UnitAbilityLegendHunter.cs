/*
 * Gives its unit a pre-roll die-quantity modifier of +1 that applies while the unit attacks. The
 * ability reports an effect only when the unit and the modifier exist, the modifier is not
 * blocked, and the defender has the Legend keyword. The display plays a sound and an effect on
 * this unit for half a second.
 */
using System.Collections;
using UnityEngine;

// Daqan Lord of Erland ability
public class UnitAbilityLegendHunter : UnitAbilityBase
{
    /// <summary>
    /// The reference is kept so WillHaveCombatEffect can check whether the modifier still exists
    /// and is not blocked.
    /// </summary>
    public ModifierCombatDieQuantity _monsterHunterModifier;
    public override string IconSpriteName { get { return "icon_LegendHunter"; } }

    public override string ModifierTitle { get { return Localization.Get("Ability_LegendHunter_Title"); } }
    public override string ModifierDescription { get { return Localization.Get("Ability_LegendHunter_Description"); } }

    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        // if there's no unit or no owning player, it won't have effect
        if ((_unit == null) || (_monsterHunterModifier == null) || _monsterHunterModifier.Blocked || combat == null || 
            combat.Defender == null || !combat.Defender.UnitData.HasKeyword(UnitData.UnitKeyword.Legend))
        {
            return false;
        }

        return true;
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        AudioController.Play(SoundHookID.Ability_Rage);
        EffectFactory.Create(EffectType.LegendHunter, transform.position, Faction.Daqan);
        yield return new WaitForSeconds(0.5f);
    }

    public override void ModifierDestroyed(ModifierBase removedMod)
    {
        // The reference is cleared on any destroyed modifier without comparing; this ability adds
        // only this one.
        _monsterHunterModifier = null;
    }

    protected override void Initialize()
    {
        base.Initialize();
        // With no unit, no modifier is added, and WillHaveCombatEffect stays false.
        if(_unit != null)
        {
            _monsterHunterModifier = ModifierCombatDieQuantity.Create(_unit, ModifierTiming.PreRoll, 1, ModifierCombatType.WhenAttacker, this);
            AddModifier(_monsterHunterModifier);
        }
    }
}
