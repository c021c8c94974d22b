/*
 * Provides a portal move for units chosen during the move phase. Playing the card marks each
 * chosen unit, takes it out of the move phase's ordered unit list and gives it a movement
 * modifier. Through IOverrideMovement, the movement code can ask OverridesMovement whether to
 * replace a step, and CoroutineOverrideMovement then plays the portal animation and places the
 * unit on the destination hex. The modifiers stay until the move phase raises Committing. That
 * handler unsubscribes itself and removes every effect the card added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LoreCardPortal : LoreCardSelectUnitBase, ILorePredetermine, IModifierSource, IOverrideMovement
{
    private UnitController _selectedUnit;
    private HexController _selectedHex;

    #region Ctor
    public LoreCardPortal()
    {
        _typeID = LoreCardID.Daqan_Portal;
        _playType = LoreCardPlayType.Offensive;
        _phaseIcon = "PhaseMovement";
        _fxTextKey = "Effect_Portal";

        Cost = 7;
    }


    #endregion

    #region IOverrideMovement

    /// <summary>
    /// The unit is moved only after the shrink tween ends, so the jump happens while it is at zero
    /// scale. Each wait loop polls the tween every frame and relies on the tween disabling itself
    /// when it finishes.
    /// </summary>
    public System.Collections.IEnumerator CoroutineOverrideMovement(UnitController unitToMove, HexController destination)
    {
        AudioController.Play(SoundHookID.LorePower_Daqan_Portal);
        EffectPortal portalStart = EffectFactory.Create(EffectType.Portal, unitToMove.CurrentHex.transform.position) as EffectPortal;
        EffectPortal portalEnd = EffectFactory.Create(EffectType.Portal, destination.transform.position) as EffectPortal;

        TweenScale unitTween = TweenScale.Begin(unitToMove.gameObject, 0.5f, Vector3.zero);
        // Move the Cameras
        yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(destination.transform.position));

        while (unitTween.enabled)
        {
            yield return null;
        }

        unitToMove.transform.position = destination.transform.position;

        unitTween.PlayReverse();

        while (unitTween.enabled)
        {
            yield return null;
        }

        portalStart.Hide();
        portalEnd.Hide();

        yield return new WaitForSeconds(1.0f);
    }

    public bool OverridesMovement(HexController hexSource, HexController hexDestination)
    {
        // Any pair of non-null hexes is overridden; no distance or path check happens here.
        return hexSource != null && hexDestination != null;
    }

    #endregion

    #region LoreCardBase Overrides
    public override bool CanLoreCardBePlayed()
    {
        if (!base.CanLoreCardBePlayed())
            return false;

        // Must be in the move phase
        if (!(GameController.Instance.CurrentPhase is PhaseMove) || (GameController.Instance.CurrentPhase is PhaseMobility))
            return false;

        // One of the current player's activated units that can still move is enough to allow the
        // card.
        var activatedUnits = GameController.Instance.CurrentPlayer.GetActivatedUnits();
        if (activatedUnits != null)
        {
            foreach (var unit in activatedUnits)
            {
                if (CanBePlayedOnUnit(unit))
                    return true;
            }
        }

        return false;
    }


    protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
    {
        AudioController.Play(SoundHookID.LorePower_Daqan_PortalUnitSelect);

        var movePhase = GameController.Instance.CurrentPhase as PhaseMove;

        foreach (var toModify in units)
        {
            EffectFactory.Create(EffectType.LoreEffectBlue, toModify.transform.position);

            AddVisualsToTarget(toModify);
            // Remove from the order
            if (movePhase != null)
            {
                movePhase.RemoveUnitFromOrderedUnits(toModify);
            }
        }

        // Removing before adding keeps a single subscription even if the selection coroutine runs
        // more than once for this card.
        movePhase.Committing -= OnCommittingMovementPhase;
        movePhase.Committing += OnCommittingMovementPhase;
        EndUtility();

        yield return null;
    }

    protected override void ApplyCardInternal(UnitController unitToMod)
    {
        base.ApplyCardInternal(unitToMod);

        if (unitToMod == null)
            return;

        // Stored in _addedMods so RemoveAllLoreCardEffects can take it off again when the move
        // phase commits.
        _addedMods.Add(ModifierMovement.Create(unitToMod, 15, -1, true, true, this));
    }

    public override bool CanBePlayedOnUnit(UnitController target)
    {
        return base.CanBePlayedOnUnit(target) && target.CanMove();
    }

    private void OnCommittingMovementPhase(PhaseMove phaseMove)
    {
        if (phaseMove == null)
            return;

        // Unsubscribes first so the handler acts only on the first commit after the card was
        // played.
        phaseMove.Committing -= OnCommittingMovementPhase;

        RemoveAllLoreCardEffects();
    }
    #endregion

    #region ILorePredetermine
    /// <summary>
    /// Explicit interface member that only forwards to the base Reset.
    /// </summary>
    void ILorePredetermine.Reset()
    {
        base.Reset();
    }
    #endregion
}
