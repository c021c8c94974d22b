/*
 * Base for cards that act through modifiers. Each ordered unit gets modifiers built by the
 * subclass in ImpAddModifierForUnit; this card is their source and records them in _appliedMods.
 * Units are offered only if they are orderable, pass CanUnitBeActivated and pass the subclass's
 * AllowUnitForActivation, up to _maxUnitsActivated orders. Cancelling an order destroys that
 * unit's modifiers, and ResetToStartValues destroys every one still recorded. A forfeited card
 * still records orders but adds no modifiers.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

public abstract class CommandCardSpecialBase : CommandCardBase, IModifierSource
{
    protected const string kUnitUIDsElement = "IgnoreUnits";

    /// <summary>
    /// Set by subclasses in Initialize; if left at 0, ImplRemainingOrders starts at 0 and no unit
    /// is offered.
    /// </summary>
    protected int _maxUnitsActivated = 0;
    /// <summary>
    /// Every modifier this card created and still owns; entries leave on cancel, on reset or
    /// through ModifierDestroyed.
    /// </summary>
    protected HashSet<ModifierBase> _appliedMods = new HashSet<ModifierBase>();

    protected abstract bool AllowUnitForActivation(UnitController unitToCheck);

    protected abstract void ImpAddModifierForUnit(UnitController unitToModify);

    //------------------------------------------------------------------------
    //      Properties
    //------------------------------------------------------------------------

    public virtual string IconSpriteName
    {
        get { return "icon_CommandEffect"; }
    }

    public string ModifierTitle
    {
        // Uses the card's own type even when forfeited, unlike Title.
        get { return GetLocalizedCCName(_typeID); }
    }

    public string ModifierDescription
    {
        get { return GetLocalizedCCDescription(_typeID); }
    }

    public bool DestroyModifierAfterDisplay(ModifierBase mod)
    {
        // Modifiers from this card stay in place after their effect is shown.
        return false;
    }

    public virtual void ModifierDestroyed(ModifierBase removedMod)
    {
        _appliedMods.Remove(removedMod);
    }

    public virtual IEnumerator CoroutineDisplayEffect(CombatResults results)
    {
        yield return null;
    }

    public virtual bool WillHaveCombatEffect(CombatResults combat)
    {
        return true;
    }

    //------------------------------------------------------------------------
    //      Methods
    //------------------------------------------------------------------------

    protected override void ImplRecalculateOrders()
    {
       
    }

    public override void IssueOrder(UnitController unitToOrder)
    {
        base.IssueOrder(unitToOrder);
        if (!IsForfeited)
        {
            // Runs even when base.IssueOrder ignored an already ordered unit; the check in
            // AddModifiersForUnit keeps modifiers from doubling.
            AddModifiersForUnit(unitToOrder);
        }
    }

    public override void CancelOrder(UnitController unitToCancel)
    {
        base.CancelOrder(unitToCancel);
        // Runs whether or not an order was found, removing every recorded modifier on the unit's
        // GameObject.
        RemoveModifiersForUnit(unitToCancel);
    }

    public virtual void ApplyModsAllSilent()
    {
        // Adds modifiers to every unit currently offered without recording orders, so
        // RemainingOrders does not change.
        var units = GetActivatableUnits();
        foreach (var unit in units)
        {
            AddModifiersForUnit(unit);
        }
    }

    private void RemoveModsAllSilent()
    {
        foreach (var mod in _appliedMods)
        {
            Destroy(mod);
        }
        // Cleared after the loop, because removing from a HashSet while enumerating it would
        // throw.
        _appliedMods.Clear();
    }

    public override void ResetToStartValues()
    {
        base.ResetToStartValues();

        // The base reset already cancelled the ordered units' modifiers; this also destroys any
        // that were added without an order, such as by ApplyModsAllSilent.
        RemoveModsAllSilent();
    }

    protected virtual bool UnitWasModified(UnitController unitToCheck)
    {
        if (unitToCheck == null)
        {
            return false;
        }

        foreach (var mod in _appliedMods)
        {
            // Modifiers are matched by the GameObject they sit on.
            if (mod.gameObject == unitToCheck.gameObject)
            {
                return true;
            }
        }
        return false;
    }

    protected override HashSet<UnitController> ImplGetActivatableUnits()
    {
        HashSet<UnitController> activatableUnits = new HashSet<UnitController>();
        if (ImplRemainingOrders() <= 0)
        {
            return activatableUnits;
        }

        HashSet<UnitController> livingUnits = GameController.Instance.CurrentPlayer.GetOrderableUnits();
        if (livingUnits != null)
        {
            foreach (var unit in livingUnits)
            {
                if (!CanUnitBeActivated(unit))
                {
                    continue;
                }

                if (!AllowUnitForActivation(unit))
                {
                    continue;
                }

                activatableUnits.Add(unit);
            }
        }

        return activatableUnits;
    }

    protected override int ImplRemainingOrders()
    {
        return _maxUnitsActivated - _orders.Count;
    }

    protected override int ImplTotalNumOrders()
    {
        return _maxUnitsActivated;
    }

    protected virtual void RemoveModifiersForUnit(UnitController unitToRemove)
    {
        var removedMods = new HashSet<ModifierBase>();
        foreach (var mod in _appliedMods)
        {
            if (mod.gameObject == unitToRemove.gameObject)
            {
                removedMods.Add(mod);
            }
        }

        // Collected first so that _appliedMods is not changed while it is being enumerated.
        foreach (var mod in removedMods)
        {
            _appliedMods.Remove(mod);
            Destroy(mod);
        }
    }

    protected List<T> GetModifiersForTarget<T>(GameObject obj) where T : ModifierBase
    {
        List<T> mods = null;
        // Applied modifiers that are not a T are skipped. Returns null rather
        // than an empty list when nothing matches.
        foreach (var appliedMod in _appliedMods)
        {
            T mod = appliedMod as T;
            if (mod != null && mod.gameObject == obj)
            {
                if (mods == null)
                {
                    mods = new List<T>();
                }
                mods.Add(mod);
            }
        }
        return mods;
    }

    protected void AddModifiersForUnit(UnitController unitToModify)
    {
        foreach (var mod in _appliedMods)
        {
            // A unit that already carries any modifier from this card gets no new ones.
            if (mod.Source == this && mod.Target == unitToModify)
            {
                return;
            }
        }

        ImpAddModifierForUnit(unitToModify);
    }

    public void LoadSpecialLogic(XElement commandCardRootElement)
    {
        if (commandCardRootElement == null)
        {
            return;
        }
    }

}
