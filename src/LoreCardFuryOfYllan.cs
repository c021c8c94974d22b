/*
 * Implements an offensive lore card for the attack phase. The chosen unit, which must be able to
 * attack, gets three extra combat dice and ignores the weakness adjustment. ApplyCardInternal
 * attaches both modifiers. The selection coroutine animates each chosen unit, then subscribes to
 * turn end. CoroutineDisplayEffect plays only at the PreLore timing of a combat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Select a unit that can attack. It gets extra combat dice and ignores the weakness adjustment.
/// </summary>
public class LoreCardFuryOfYllan : LoreCardSelectUnitBase, ILorePredetermine, IModifierSource
{
    /// <summary>
    /// An offensive combat-phase card costing 4 lore.
    /// </summary>
    public LoreCardFuryOfYllan()
    {
        _typeID = LoreCardID.Uthuk_FuryOfYllan;
        _playType = LoreCardPlayType.Offensive;
        _phaseIcon = "PhaseCombat";
        _fxTextKey = "Effect_FuryOfYllan";
        Cost = 4;
    }

    #region Inherited Methods

    /// <summary>
    /// The first yield always happens, even when the timing check below then ends the coroutine.
    /// </summary>
    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        yield return null; // Allow the fx test

        // Only show the effect at the PreLore timing
        if (combat.CurrentModifierTiming != ModifierTiming.PreLore)
        {
            yield break;
        }

        // The effect appears on the attacker, the unit this card changed.
        EffectFactory.Create(EffectType.LoreEffectBlue, combat.Attacker.transform.position);

        yield return new WaitForSeconds(1.5f);
    }

    /// <summary>
    /// Requires the attack phase and at least one unit that can attack at the moment.
    /// </summary>
    public override bool CanLoreCardBePlayed()
    {
        if (!base.CanLoreCardBePlayed())
        {
            return false;
        }

        // Don't allow if there are no units to attack
        PhaseAttack attackPhase = GameController.Instance.CurrentPhase as PhaseAttack;
        if (attackPhase == null)
        {
            return false;
        }

        if (attackPhase.FindUnitsThatCanAttack().Count <= 0)
        {
            return false;
        }
        
        return true;
    }

    public override bool CanBePlayedOnUnit(UnitController target)
    {
        // The target must pass the base checks and be able to attack.
        return base.CanBePlayedOnUnit(target) && target.CanAttack();
    }

    protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
    {
        // Each unit gets its own camera move, shake, sound and effect. The single 1.5 second pause
        // follows only after every unit is done.
        foreach (UnitController toModify in units)
        {
            yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(toModify.transform.position, 0.85f));
            CameraController.Instance.ShakeCamera(0.05f, 0.2f);
            AudioController.Play(SoundHookID.LorePower_Uthuk_FuryOfYllan);
            EffectFactory.Create(EffectType.FuryOfYllan, toModify.transform.position);

            AddVisualsToTarget(toModify);
        }

        yield return new WaitForSeconds(1.5f);

        // Unsubscribing first means that a repeated play never registers the handler twice.
        GameController.Instance.PlayerTurnEnd -= OnPlayerTurnEnd;
        GameController.Instance.PlayerTurnEnd += OnPlayerTurnEnd;

        EndUtility();

        yield return null;
    }

    /// <summary>
    /// The base call runs first and gets the same unit, even when that unit is null; only the two
    /// modifiers are skipped for null.
    /// </summary>
    protected override void ApplyCardInternal(UnitController unitToMod)
    {
        base.ApplyCardInternal(unitToMod);
        if (unitToMod == null)
        {
            return;
        }

        // Exactly 3 additional die for the current turn's combat can be attempted
        _addedMods.Add(ModifierCombatDieQuantity.Create(unitToMod, 3, ModifierCombatType.WhenAttacker, this));        

        // Ignore the weakness symbol adjustment
        _addedMods.Add(ModifierIgnoreWeakness.Create(unitToMod, this));
    }

    #endregion

    #region ILorePredetermine implementation

    /// <summary>
    /// Forwards the interface call to the class's own Reset.
    /// </summary>
    void ILorePredetermine.Reset()
    {
        Reset();
    }

    #endregion
}
