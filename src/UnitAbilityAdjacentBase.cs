using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Abstract class for a unit ability that checks for valid units around its unit and applies a modifier
/// </summary>
public abstract class UnitAbilityAdjacentBase<T> : UnitAbilityBase where T : ModifierBase
{
    #region private vars
    /// <summary>  List of hexes surrounding the current hex  </summary>
    private HashSet<HexController> _surroundingHexes;
    #endregion

    protected UnitAbilityAdjacentBase() { }

    protected abstract T CreateModifier(UnitController unit);

    /// <summary>  Adds listener to the unit's move delegate  </summary>
    protected override void Initialize()
    {
        base.Initialize();
        //listen to when the unit moves
        _unit.UnitHasMoved -= OnUnitMoved;
        _unit.UnitHasMoved += OnUnitMoved;
    }

    /// <summary>
    /// Base class method to handle removing a mod
    /// </summary>
    /// <param name="removedMod">Removed mod.</param>
    public override void ModifierDestroyed(ModifierBase removedMod)
    {
        //no longer need to update this unit anymore
        removedMod.Target.ModifiersChanged -= OnAdjacentModRemoved;
        base.ModifierDestroyed(removedMod);
    }

    /// <summary>
    /// Returns whether this combat result will result in modifiers being triggered
    /// NOTE: Since all adjacent mods are applied as Offensive before combat, we only need to check the Defender for values
    /// </summary>
    /// <returns><c>true</c>, if combat effect was willed, <c>false</c> otherwise.</returns>
    /// <param name="combat">Combat.</param>
    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        var combatIsValid = (combat != null ? combat.IsValid() : false);
        if (!combatIsValid)
        {
            return false;
        }

        //get the modifiers from our target
        var defenderMods = combat.Defender.GetModifiers<T>(true);
        foreach (var mod in defenderMods)
        {
            //get the ability behind this mod
            var adjacentAbility = mod.Source as UnitAbilityAdjacentBase<T>;
            //if that ability is from a different unit (not us)
            //   and our combat will actually activate the mod
            //   THEN our attacker will be affected by the combat
            if (adjacentAbility != null && adjacentAbility._unit != combat.Attacker
                        && CombatWillTriggerMods(combat))
            {
                return true;
            }
        }

        return false;
    }

    protected virtual bool CombatWillTriggerMods(CombatResults combat)
    {
        return true;
    }

    protected virtual bool IsAbilityActive() 
    { 
        return true;
    }


    /// <summary>  Base method to check the surrounding hexes for valid ability targets  </summary>
    protected void BuildAdjacentModifiers()
    {
        // An inactive ability keeps whatever modifiers and hex hooks it already has, because the
        // reset below is skipped.
        if (!IsAbilityActive())
        {
            return;
        }
        // Everything is destroyed and unhooked before rebuilding, so no stale neighbour keeps a
        // mod or a listener.
        ResetAdjacentModifiers();

        // The set is replaced with a fresh one from the current hex, so the old set must be
        // unhooked first, which the reset above does.
        _surroundingHexes = _unit.CurrentHex.GetSurroundingHexes();
        foreach (var neighbor in _surroundingHexes)
        {
            //track the unit changes
            TrackHex(neighbor);

            //if that unit is a valid target, add the modifier
            if (IsValidAdjacentHex(neighbor))
            {
                AddModifierToUnit(neighbor.Data.CurrentUnit);
            }
        }
    }

    protected override void OnDestroy()
    {
        ResetAdjacentModifiers();
        _surroundingHexes = null;
        base.OnDestroy();
    }

    /// <summary>   Creates and applies specified modifier on specified unit </summary>
    /// <param name="unit">Unit.</param>
    protected void AddModifierToUnit(UnitController unit)
    {
        // A target that already carries our mod is skipped, so each unit gets at most one mod from
        // this ability.
        ModifierBase resultMod = null;
        //if unit is dead, or we already applied a mod
        if (unit == null
            || unit.UnitData.IsDead
            || HaveWeAlreadyAppliedModifierToUnit(unit, out resultMod))
        {
            return;
        }

        T modifier = CreateModifier(unit);

        // Only one adjacent ability of this type acts on a unit at a time; a second one adds its
        // mod blocked and waits for the other to go.
        if (DoesUnitHaveOtherMod(unit))
        {
            modifier.Blocked = true;
            //need to listen if the other modifier is removed
            unit.ModifiersChanged -= OnAdjacentModRemoved;
            unit.ModifiersChanged += OnAdjacentModRemoved;
        }

        AddModifier(modifier);
    }

    /// <summary>   Clears any modifiers that are being tracked and applied  </summary>
    protected void ResetAdjacentModifiers()
    {
        if (_appliedModifiers != null)
        {
            foreach (var mod in _appliedModifiers)
            {
                // Unity Destroy is deferred to the end of the frame, so the mods stay alive until
                // the list is cleared.
                UnityEngine.Object.Destroy(mod);
            }
            _appliedModifiers.Clear();
        }

        if(_surroundingHexes != null)
        {
            foreach (var hex in _surroundingHexes)
            {
                UnhookHex(hex);
            }
            _surroundingHexes.Clear();
        }
    }

    /// <summary>
    /// Checks if we each already applied a modifier to specific unit
    /// </summary>
    /// <returns><c>true</c>, if we already applied modifier to unit, <c>false</c> otherwise.</returns>
    /// <param name="potentialTarget">Potential target unit.</param>
    /// <param name="resultModifier">The modifier already applied, if any.</param>
    protected bool HaveWeAlreadyAppliedModifierToUnit(IModifierTarget potentialTarget, out ModifierBase resultModifier)
    {
        resultModifier = null;
        //for every modifier that we've applied so far
        for (int i = 0; i < _appliedModifiers.Count; i++)
        {
            //if the modifier is modifying the same unit, don't re add
            if (_appliedModifiers[i].Target == potentialTarget)
            {
                resultModifier = _appliedModifiers[i];
                return true;
            }
        }
        return false;
    }

    protected virtual bool IsValidAdjacentHex(HexController hex)
    {
        return hex != null && !hex.Data.IsEmpty;
    }

    protected void OnAdjacentModRemoved(IModifierTarget unit)
    {
        //If the unit removed the mod from itself, update our values
        // ASSUMPTION - SINGULAR UNIT FOUND PER ADJACENT HEX TARGETS
        if (_appliedModifiers != null && _appliedModifiers.Count > 0)
        {
            bool foundMatchingMod = false;
            T mod;
            for (int i = 0; i < _appliedModifiers.Count; i++)
            {
                mod = (T)_appliedModifiers[i];
                if (mod == null)
                {
                    DebugBehaviour.LogError("Found Null mod");
                }
                else if (mod.Target == unit)
                {
                    foundMatchingMod = true;
                    //if the unit has no other mods, unblock ours
                    if (!DoesUnitHaveOtherMod(mod.Target))
                    {
                        mod.Blocked = false;
                    }
                }
            }
            if (!foundMatchingMod)
            {
                DebugBehaviour.Log("Couldn't find applied modifier for Unit: " + unit.GetGameObject().name + " that we were still listening to");
            }
        }
    }


    protected bool DoesUnitHaveOtherMod(IModifierTarget unitToCheck)
    {
        //check if the unit has other mods that are:
        //  1. From a different ability of the same type
        //  2. and those mods are not currently blocked
        var modsOnTarget = unitToCheck.GetModifiers<T>(true);
        foreach (var value in modsOnTarget)
        {
            //if that ability is a different one from this one
            // and the mod is not currently blocked
            if (value.Source is UnitAbilityAdjacentBase<T> && value.Source != this && !value.Blocked)
            {
                return true;
            }
        }
        //no other adjacent abilities found on that unit
        return false;
    }

    #region private methods

    /// <summary>
    /// Every move of our own unit rebuilds all neighbour mods from scratch around the new hex.
    /// </summary>
    private void OnUnitMoved(UnitController unit)
    {
        if (unit == null)
        {
            return;
        }

        //if that unit moves, 
        //  our mods are no longer valid and we need to update it
        BuildAdjacentModifiers();
    }

    /// <summary>
    /// Unhook from the hex's unit enter and exit events
    /// </summary>
    /// <param name="hex">Hex.</param>
    private void UnhookHex(HexController hex)
    {
        if (hex == null)
        {
            return;
        }
        hex.UnitEnter -= OnUnitEnterNeighborHex;
        hex.UnitExit -= OnUnitExitNeighborHex;
    }

    private void TrackHex(HexController hex)
    {
        if (hex == null)
        {
            return;
        }

        //make sure we unhook first
        UnhookHex(hex);

        hex.UnitEnter += OnUnitEnterNeighborHex;
        hex.UnitExit += OnUnitExitNeighborHex;
    }

    protected virtual void OnUnitEnterNeighborHex(UnitController unit)
    {
        if (unit == null)
        {
            return;
        }

        // The unit's CurrentHex must already be the entered neighbour when this event fires for
        // the check to apply.
        if (IsValidAdjacentHex(unit.CurrentHex))
        {
            AddModifierToUnit(unit);
        }
    }

    private void OnUnitExitNeighborHex(UnitController unit)
    {
        RemoveModsFromUnit(unit);
    }

    protected virtual void RemoveModsFromUnit(UnitController unit)
    {
        if (unit == null)
        {
            return;
        }

        //get the modifiers of our type
        var unitMods = unit.GetModifiers<T>(true);
        foreach(var mod in unitMods)
        {
            //if the modifier is in our collection of mods
            if (_appliedModifiers.Contains(mod))
            {
                UnityEngine.Object.Destroy(mod);
                // Removal happens inside the loop over the unit's mods, not over
                // _appliedModifiers, so changing the list here does not disturb the iteration.
                _appliedModifiers.Remove(mod);
            }
        }
    }
    #endregion
}
