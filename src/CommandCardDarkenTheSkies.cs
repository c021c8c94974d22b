/*
 * Special card for up to three Archer units, each given a multi-attack modifier worth one extra
 * attack. The extra attack is spent in two steps that must come in order. WillHaveCombatEffect
 * claims it by setting the shared static ModifierCombatMultiAttack.ModifierUsed flag.
 * CoroutineDisplayEffect then zeroes the unit's DeltaAttacks and clears the flag.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class CommandCardDarkenTheSkies : CommandCardSpecialBase
{
    public override void Initialize(CommandCardType newType)
    {
        base.Initialize(newType);
        _maxUnitsActivated = 3;
    }

    //------------------------------------------------------------------------
    //      Methods
    //------------------------------------------------------------------------

    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        if (combat.Attacker == null)
        {
            return false;
        }

        var mod = GetMultiAttackModForUnit(combat.Attacker);
        // Refuses while another claim holds the shared flag, or once this unit's extra attack is
        // spent.
        if (ModifierCombatMultiAttack.ModifierUsed ||  mod == null || mod.DeltaAttacks <= 0)
        {
            return false;
        }

        // The extra attack comes into play only when the unit has no primary attack left.
        if (ModifierCombatMultiAttack.HasPrimaryAttackLeft(combat.Attacker))
        {
            return false;
        }
        // Blocks any further claim until CoroutineDisplayEffect clears the flag.
        ModifierCombatMultiAttack.ModifierUsed = true;
        return true;
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        if (combat == null || combat.Attacker == null)
        {
            yield break;
        }

        EffectFactory.Create(EffectType.DarkenTheSkies, combat.Attacker.transform.position, Faction.Daqan);
        AudioController.Play(SoundHookID.Ability_DarkenSkies);

        var mod = GetMultiAttackModForUnit(combat.Attacker);
        if (mod == null)
        {
            DebugBehaviour.Log("CommandCardDarkenTheSkies: Unable to find single multi-attack modifier for unit: " + combat.Attacker);
            yield break;
        }
        // Spends the extra attack, so later checks for this unit stop at DeltaAttacks <= 0.
        mod.DeltaAttacks = 0;
        ModifierCombatMultiAttack.ModifierUsed = false;
    }

    protected override bool AllowUnitForActivation(UnitController unitToCheck)
    {
        return (unitToCheck.UnitData.HasKeyword(UnitData.UnitKeyword.Archer));
    }

    private ModifierCombatMultiAttack GetMultiAttackModForUnit(UnitController unit)
    {
        var mods = GetModifiersForTarget<ModifierCombatMultiAttack>(unit.gameObject);
        if (mods != null && mods.Count > 0)
        {
            return mods[0];
        }
        return null;
    }

    protected override void ImpAddModifierForUnit(UnitController unitToApplyTo)
    {
        var mod = ModifierCombatMultiAttack.Create(unitToApplyTo, 1, this);
        // The new modifier's delta, 1 here, is also registered with ModifyAdditionalAttacks for
        // the unit.
        ModifierCombatMultiAttack.ModifyAdditionalAttacks(unitToApplyTo, mod.DeltaAttacks);

        _appliedMods.Add(mod);
    }
}
