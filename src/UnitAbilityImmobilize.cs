/*
 * Uses the adjacent-ability base to put a movement modifier on each neighbouring enemy unit that
 * lacks the Legend keyword. Through the alternate title and description, the owning unit shows the
 * ability text and each affected target shows the immobilized text. When the owner's end-turn
 * phase begins with modifiers applied, it shows an effect on the unit and a lasting marker over
 * each unblocked target. When an opponent's move phase ends, unless it is a mobility phase, it
 * resets the adjacent modifiers and destroys those markers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Uthuk Ability for Arvok
public class UnitAbilityImmobilize : UnitAbilityAdjacentBase<ModifierMovement>, IModifierSourceAltDescription
{
    /// <summary>
    /// The markers spawned over immobilized units; this class destroys them in ClearEffects.
    /// </summary>
    private IList<EffectBase> _persistentEffects;

    public override string IconSpriteName
    {
        get { return "icon_Immobilize"; }
    }

    public override string ModifierTitle
    {
        get { return Localization.Get("Ability_Immobilize_Title"); }
    }

    public override string ModifierDescription
    {
        get { return Localization.Get("Ability_Immobilize_Description"); }
    }

    public string GetModifierDescriptionTarget(IModifierTarget target)
    {
        // This is a reference comparison: only the ability's own unit gets the owner text, and any
        // other target, or null, gets the immobilized text.
        if (target != null && target == _unit)
        {
            return ModifierDescription;
        }

        return Localization.Get("Ability_Immobilized_Description");
    }

    public string GetModifierTitleTarget(IModifierTarget target)
    {
        if (target != null && target == _unit)
        {
            return ModifierTitle;
        }

        return Localization.Get("Ability_Immobilized_Title");
    }


    protected override void Initialize()
    {
        // The list is created here. ClearEffects and OnDestroy accept it being null before
        // Initialize runs.
        _persistentEffects = new List<EffectBase>(6);
        base.Initialize();
    }

    // Modifier reduces the movement value of an enemy to 0
    protected override ModifierMovement CreateModifier(UnitController unit)
    {
        return ModifierMovement.Create(unit, 0, 0, false, false, this);
    }

    protected override bool IsValidAdjacentHex(HexController hex)
    {
        // Legend-keyword enemies are never immobilized, even when adjacent.
        return base.IsValidAdjacentHex(hex) && PhaseAttack.AreEnemyUnits(hex.Data.CurrentUnit, _unit) &&
               !hex.Data.CurrentUnit.UnitData.HasKeyword(UnitData.UnitKeyword.Legend);
    }

    /// <summary>
    /// Left empty, so a unit stepping next to this one triggers nothing through this hook.
    /// </summary>
    protected override void OnUnitEnterNeighborHex(UnitController unit)
    {
    }

    protected override void OnDestroy()
    {
        if (_persistentEffects != null)
        {
            ClearEffects();
            _persistentEffects = null;
        }

        base.OnDestroy();
    }

    protected override void OnPhaseBegin(PhaseBase action)
    {
        // With no enemy currently modified, the end-turn effects are skipped.
        if (_unit == null || _appliedModifiers == null || _appliedModifiers.Count <= 0)
        {
            return;
        }

        PhaseEndTurn endTurnPhase = action as PhaseEndTurn;
        if (endTurnPhase == null)
        {
            return;
        }

        // Markers appear only when it is the owner's end turn, not the opponent's.
        if (_unit.UnitData.PlayerID == GameController.Instance.CurrentPlayer.Data.ID)
        {
            OnOwnerEndTurnBegin();
        }
    }

    protected override void OnPhaseEnded(PhaseBase action)
    {
        if (_unit == null)
        {
            return;
        }

        PhaseMove movePhase = action as PhaseMove;
        // A mobility phase is excluded even when it also counts as a move phase.
        if (movePhase == null || action is PhaseMobility)
        {
            return;
        }

        // The reset happens only after the opponent has moved, which is when neighbours may have
        // changed.
        if (_unit.UnitData.PlayerID != GameController.Instance.CurrentPlayer.Data.ID)
        {

            OnOpponentMovePhaseEnd();
        }
    }

    private void OnOwnerEndTurnBegin()
    {
        if (_unit == null)
        {
            return;
        }

        StartCoroutine(CoroutineShowEffects());
    }

    private void OnOpponentMovePhaseEnd()
    {
        if (_unit == null)
        {
            return;
        }

        ResetAdjacentModifiers();
        ClearEffects();
    }

    private IEnumerator CoroutineShowEffects()
    {
        // The waits place the unit effect one second into the phase and the target markers 0.25
        // seconds after it.
        yield return new WaitForSeconds(1.00f);

        EffectFactory.Create(EffectType.Immobilize, transform.position, Faction.Uthuk);

        AudioController.Play(SoundHookID.Ability_Immobilize);

        yield return new WaitForSeconds(0.25f);

        _persistentEffects.Clear();
        UnitController immobilizedUnit = null;


        for (int index = 0; index < _appliedModifiers.Count; index++)
        {
            // Blocked modifiers get no marker, because they are not currently restricting that
            // unit.
            if (_appliedModifiers[index].Blocked)
            {
                continue;
            }

            // Modifier targets that are not units are skipped.
            immobilizedUnit = _appliedModifiers[index].Target as UnitController;
            if (immobilizedUnit != null)
            {
                _persistentEffects.Add(EffectFactory.Create(EffectType.Immobilized, immobilizedUnit.transform.position));
            }
        }
    }

    private void ClearEffects()
    {
        if (_persistentEffects == null)
        {
            return;
        }

        for (int index = 0; index < _persistentEffects.Count; index++)
        {
            // Null entries, for markers already gone, are skipped before destroying each marker's
            // game object.
            if (_persistentEffects[index] != null)
            {
                Destroy(_persistentEffects[index].gameObject);
            }
        }

        _persistentEffects.Clear();
    }
}
