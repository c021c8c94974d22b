/*
 * Special card for up to two Uthuk_Obscene units. Ordering one attaches a dummy combat modifier
 * that fires when combat is done on either the attacking or the defending side, with this card as
 * its source. The combat system asks WillHaveCombatEffect and, when it returns true, runs
 * CoroutineDisplayEffect, which heals the ordered unit to full.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class CommandCardCannibalize : CommandCardSpecialBase
{
    //------------------------------------------------------------------------
    //      Methods
    //------------------------------------------------------------------------

    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        if (combat == null)
        {
            return false;
        }

        var attacker = combat.Attacker;
        var defender = combat.Defender;
        if (attacker == null || defender == null)
        {
            DebugBehaviour.LogWarning("CommandCardCannibalize: Received invalid input");
            return false;
        }

        // The first ordered unit that took part in this combat, as either attacker or defender.
        var ourUnit = GetAffectedUnitFromCombat(combat);
        // A unit already at full HP has nothing to heal.
        if (ourUnit.UnitData.CurrentHP >= ourUnit.UnitData.MaxHP)
        {
            return false;
        }

        // Fires only when the ordered unit's opponent in this combat is dead.
        return ((attacker == ourUnit && defender.UnitData.IsDead) || (defender == ourUnit && attacker.UnitData.IsDead));
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        UnitController ourUnit = GetAffectedUnitFromCombat(combat);
        // Waits for the camera to pan to the unit over 0.7 seconds before the effect is shown.
        yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(ourUnit.transform.position, 0.7f));

        EffectFactory.Create(EffectType.Cannibalize, ourUnit.transform.position, Faction.Uthuk);
        yield return new WaitForSeconds(1.5f);
        // Heals the missing amount: with MaxHP 4 and CurrentHP 1 it heals 3, bringing the unit to
        // full.
        yield return StartCoroutine(ourUnit.CoroutineHealUnit(ourUnit.UnitData.MaxHP - ourUnit.UnitData.CurrentHP, true));
    }

    public override void Initialize(CommandCardType newType)
    {
        base.Initialize(newType);
        _maxUnitsActivated = 2;
    }

    protected override void ImpAddModifierForUnit(UnitController unitToModify)
    {
        _appliedMods.Add(ModifierCombatDummy.Create(unitToModify, ModifierTiming.CombatDone, ModifierCombatType.WhenAttacker | ModifierCombatType.WhenDefender, this));
    }

    protected override bool AllowUnitForActivation(UnitController unitToCheck)
    {
        return (unitToCheck.UnitData.UnitID == UnitData.UnitType.Uthuk_Obscene);
    }

    private UnitController GetAffectedUnitFromCombat(CombatResults combat)
    {
        if (combat == null || combat.Attacker == null || combat.Defender == null)
        {
            return null;
        }

        foreach (var order in _orders)
        {
            if (order.unit == combat.Attacker || order.unit == combat.Defender)
            {
                return order.unit;
            }
        }
        return null;
    }
}
