/*
 * Gives a friendly Fleshripper that can still attack +1 Mobility and +2 combat dice when
 * attacking, and can be played only in the Attack phase. The shared unit-selection flow calls
 * ApplyCardInternal, which records both modifiers in _addedMods with this card as their source. It
 * also calls CoroutinePerformLoreCardOnSelection, which plays the effects, attaches visuals,
 * subscribes to turn end and closes the utility. For the AI, CalculateBestScore picks the unit
 * with the highest hex score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Exclusive to Fleshripper
/// 
/// Target friendly unit gains Mobility+1 and +2 combat dice when attacking
/// </summary>
public class LoreCardUnrelenting : LoreCardSelectUnitBase, ILoreAdhoc
{
    public LoreCardUnrelenting()
    {
        _typeID = LoreCardID.Uthuk_Unrelenting;
        _playType = LoreCardPlayType.Offensive;
        _phaseIcon = "PhaseCombat";
        _fxTextKey = "Effect_Unrelenting";
        Cost = 4;
    }

    // Lore Card Methods

    // Actual Mods are created on-demand
    public float CalculateBestScore()
    {
        UnitController bestTarget = null;
        // The best-scoring unit becomes Target, so an AI play applies the card to the unit it
        // scored.
        float bestScore = GetBestScoreTargetPairAI(CalculateScoreForUnit, out bestTarget);
        
        Target = bestTarget;
        return bestScore;
    }

    /// <summary>
    /// A target must pass the base check, be a Fleshripper and still be able to attack.
    /// </summary>
    public override bool IsUnitValidTarget(UnitController target)
    {
        // If a basic unit target check fails, exit early
        if (!base.IsUnitValidTarget(target))
        {
            return false;
        }

        // Card specific checks
        return (target.UnitData.UnitID == UnitData.UnitType.Uthuk_Fleshripper &&
                target.CanAttack());
    }

    // LoreCardBase Overrides
    public override bool CanLoreCardBePlayed()
    {
        return base.CanLoreCardBePlayed() && (GameController.Instance.CurrentPhase is PhaseAttack);
    }



    // LoreCardSelectUnitbase Overrides
    protected override void ApplyCardInternal(UnitController target)
    {
        // The base call runs before the null check, so the base also sees a null target.
        base.ApplyCardInternal(target);

        if (target == null)
        {
            return;
        }

        // Both modifiers name this card as their source and go into _addedMods, the list the base
        // removes when the effect ends.
        _addedMods.Add(ModifierMobility.Create(target, 1, this));
        _addedMods.Add(ModifierCombatDieQuantity.Create(target, 2, ModifierCombatType.WhenAttacker, this));
    }

    protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
    {
        // Exactly one unit is expected; any other count exits without effects, the turn-end
        // subscription or EndUtility.
        if (units.Count != 1)
        {
            DebugBehaviour.Log("LoreCardUnrelenting - More units than expected. Expected: 1 Received: " + units.Count);
            yield break;
        }

        UnitController unitToMod = units[0];

        CameraController.Instance.ShakeCamera(0.05f, 0.2f);
        AudioController.Play(SoundHookID.LorePower_Uthuk_Unrelenting);
        EffectFactory.Create(EffectType.Unrelenting, unitToMod.transform.position);

        yield return new WaitForSeconds(2.0f);

        AddVisualsToTarget(unitToMod);

        // Subscribes the base turn-end handler, which ends the effect.
        GameController.Instance.PlayerTurnEnd += OnPlayerTurnEnd;
        EndUtility();
        yield return null;
    }


    // Calculations
    private static float CalculateScoreForUnit(UnitController unit)
    {
        if (unit == null || unit.UnitData.IsDead)
        {
            // Missing or dead units score -1 so they are never preferred.
            return -1f;
        }

        // Doesn't really need much other than high risk targets
        float weight = AIBaseLogic.GetHexScoreForUnit(unit);
        return weight;
    }
    #region ILoreAdhoc implementation
    void ILoreAdhoc.Reset()
    {
        // Forwards the interface call to the inherited Reset.
        Reset();
    }
    #endregion
}
