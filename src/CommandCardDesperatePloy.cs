/*
 * Special card that blocks existing ModifierCombatResultPercent modifiers on the ordered unit
 * whose source is UnitAbilityWeakens, rather than adding modifiers of its own. Blocked modifiers
 * are tracked in _blockedMods and unblocked when the order is cancelled. If one is destroyed
 * first, its WillBeDestroyed event removes it from the list.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class CommandCardDesperatePloy : CommandCardSpecialBase
{
    private List<ModifierCombatResultPercent> _blockedMods = new List<ModifierCombatResultPercent>();

    //------------------------------------------------------------------------
    //      Methods
    //------------------------------------------------------------------------

    protected override void ImpAddModifierForUnit(UnitController unitToModify)
    {
        var modifiers = unitToModify.GetModifiers<ModifierCombatResultPercent>();
        foreach (var mod in modifiers)
        {
            // The Contains check keeps an already blocked modifier from being handled twice.
            if (mod.Source is UnitAbilityWeakens && !_blockedMods.Contains(mod))
            {
                mod.Blocked = true;
                _blockedMods.Add(mod);

                // Unsubscribing first means the handler is attached at most once.
                mod.WillBeDestroyed -= BlockedModifierDestroyed;
                mod.WillBeDestroyed += BlockedModifierDestroyed;
            }
        }
    }

    private void BlockedModifierDestroyed(ModifierBase destroyed)
    {
        destroyed.WillBeDestroyed -= BlockedModifierDestroyed;
        _blockedMods.RemoveAll(mod => mod == destroyed);
    }

    protected override void RemoveModifiersForUnit(UnitController unitToRemove)
    {
        // Don't destroy our mods, just disable and allow them to be removed like ordinary cards
        base.RemoveModifiersForUnit(unitToRemove);
        foreach (var mod in _blockedMods)
        {
            if (mod.gameObject == unitToRemove.gameObject)
            {
                mod.Blocked = false;
            }
        }
        // Drops every blocked modifier on this unit and detaches the handler, so a later
        // destruction no longer calls back into this card.
        _blockedMods.RemoveAll(obj =>
        {
            if (obj.gameObject == unitToRemove.gameObject)
            {
                obj.Blocked = false;
                obj.WillBeDestroyed -= BlockedModifierDestroyed;
                return true;
            }
            return false;
        });
    }

    protected override bool AllowUnitForActivation(UnitController unitToCheck)
    {
        return true;
    }
}
