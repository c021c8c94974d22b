/*
 * Implements an offensive lore card that can be played only in the attack phase. It heals one
 * chosen unit and gives it three extra combat dice when it attacks. The AI picks the unit whose
 * hex score, raised by its missing HP, is highest. The selection coroutine animates, heals, shows
 * the visuals and subscribes to turn end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Select one unit during the own combat phase. That unit is healed by 5 HP and gets extra combat dice when attacking.
/// </summary>
public class LoreCardDarkPact : LoreCardSelectUnitBase, ILoreAdhoc
{
    // Card config
    private const int kAmountToHeal = 5;

    /// <summary>
    /// An offensive combat-phase card costing 6 lore.
    /// </summary>
    public LoreCardDarkPact()
    {
        _typeID = LoreCardID.Uthuk_DarkPact;
        _playType = LoreCardPlayType.Offensive;
        _phaseIcon = "PhaseCombat";
        _fxTextKey = "Effect_DarkPact";
        Cost = 6;
    }

    /// <summary>
    /// Stores the best-scoring unit as Target so the play that follows uses it.
    /// </summary>
    public float CalculateBestScore()
    {
        UnitController unitTarget;
        float bestScore = GetBestScoreTargetPairAI(CalculateScoreForUnit, out unitTarget);
        Target = unitTarget;
        return bestScore;
    }

    public override bool CanLoreCardBePlayed()
    {
        // The base checks hold, and the current phase is the attack phase.
        return base.CanLoreCardBePlayed() && GameController.Instance.CurrentPhase is PhaseAttack;
    }

    #region Inherited Methods

    protected override void ApplyCardInternal(UnitController target)
    {
        // A null target returns before the base call, so nothing is applied at all.
        if (target == null) return;

        base.ApplyCardInternal(target);

        // Exactly 3 additional die for the current turn's combat can be attempted
        _addedMods.Add(ModifierCombatDieQuantity.Create(target, 3, ModifierCombatType.WhenAttacker, this));
    }

    protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
    {
        // Exactly one unit is expected. Otherwise it logs and stops without healing or calling
        // EndUtility.
        if (units.Count != 1)
        {
            DebugBehaviour.Log("LoreCardDarkPact - More units than expected. Expected: 1 Received: " + units.Count);
            yield break;
        }

        UnitController unitToMod = units[0];

        yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToMod.transform.position, 0.85f));
        CameraController.Instance.ShakeCamera(0.1f, 0.2f);
        AudioController.Play(SoundHookID.LorePower_Uthuk_DarkPact);
        EffectFactory.Create(EffectType.DarkPact, units[0].transform.position);

        yield return new WaitForSeconds(1.5f);

        // The heal runs after the effect and the 1.5 second pause.
        yield return PersistentGameObject.Instance.StartCoroutine(unitToMod.CoroutineHealUnit(kAmountToHeal, true));

        AddVisualsToTarget(unitToMod);

        // Unsubscribing first means the turn-end handler is never registered twice.
        GameController.Instance.PlayerTurnEnd -= OnPlayerTurnEnd;
        GameController.Instance.PlayerTurnEnd += OnPlayerTurnEnd;

        EndUtility();

        yield return null;
    }

    #endregion

    /// <summary>
    /// Dead or null units score -1. Otherwise the hex score is raised by 20% for each missing HP.
    /// For example, a hex score of 10 with 3 HP missing gives 10 × 1.6 = 16. A unit at full HP
    /// keeps its plain hex score.
    /// </summary>
    private static float CalculateScoreForUnit(UnitController unit)
    {
        if (unit == null || unit.UnitData.IsDead)
        {
            return -1;
        }

        float score = AIBaseLogic.GetHexScoreForUnit(unit);
        int missingHP = unit.UnitData.MaxHP - unit.UnitData.CurrentHP;
        score *= 1.0f + (0.2f * missingHP);
        return score;
    }

    #region ILoreAdhoc implementation

    void ILoreAdhoc.Reset ()
    {
        Reset();
    }

    #endregion
}
