using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Select 1 enemy unit that the player is about to attack. Morale results rolled against it are dealt to it as damage.
/// </summary>
public class LoreCardEncircle : LoreCardSelectUnitBase, ILoreAdhoc, IModifierSource
{
    public LoreCardEncircle()
    {
        _typeID = LoreCardID.Uthuk_Encircle;
        _playType = LoreCardPlayType.Offensive;
        _phaseIcon = "PhaseCombat";
        _fxTextKey = "Effect_Encircle";
        Cost = 3;
    }

    public float CalculateBestScore()
    {
        HashSet<UnitController> validEnemies = GetSelectableUnits();
        if (validEnemies == null || validEnemies.Count == 0)
        {
            return -1;
        }

        // Find the most likely unit to attack player with
        float bestScore = 0;
        float unitScore = 0;
        UnitController bestTarget = null;
        List<HexController> nonEmptyNeighbors = new List<HexController>();
        foreach (UnitController attackableEnemy in validEnemies)
        {
            // Reset for each candidate; the neighbor list is reused to save allocations.
            unitScore = 0;
            nonEmptyNeighbors.Clear();
            HexBoard.AddNeighborHexes(attackableEnemy.CurrentHex, 1, nonEmptyNeighbors, hex => hex != null
                                                                       && !hex.Data.IsEmpty
                                                                       && hex.Data.CurrentUnit.CanAttack()
                                                                       && PhaseAttack.AreEnemyUnits(hex.Data.CurrentUnit, attackableEnemy));
            foreach (HexController otherHex in nonEmptyNeighbors)
            {
                UnitController otherUnit = otherHex.Data.CurrentUnit;
                unitScore += AICombatPhaseLogic.GetExpectedRetreatValue(otherUnit, PhaseAttack.GetNumberOfDiceToRoll(otherUnit, attackableEnemy, true), otherUnit.GetCombatDieSymbolPercentages());
            }

            // With a strict comparison, a best score of 0 leaves Target null, so the card is held.
            if (unitScore > bestScore)
            {
                bestScore = unitScore;
                bestTarget = attackableEnemy;
            }
        }

        Target = bestTarget;
        return bestScore;
    }

    #region Inherited Methods

    public override bool CanLoreCardBePlayed()
    {
        if (!base.CanLoreCardBePlayed())
        {
            return false;
        }

        PhaseAttack attackPhase = GameController.Instance.CurrentPhase as PhaseAttack;
        if (attackPhase == null)
        {
            return false;
        }        

        // Don't allow if there are no units to attack
        List<UnitController> validAttackers = attackPhase.FindUnitsThatCanAttack();
        // Cancels play when no unit of the current player can still attack this phase.
        if (validAttackers.Count <= 0)
        {
            return false;
        }

        return true;
    }

    public override bool CanBePlayedOnUnit(UnitController target)
    {
        if (!base.CanBePlayedOnUnit(target))
        {
            return false;
        }

        // Cannot play on a unit on your own team
        int curPlayerID = GameController.Instance.CurrentPlayer.Data.ID;
        if (target.UnitData.PlayerID == curPlayerID)
        {
            return false;
        }

        // Must be able to attack the unit, i.e. adjacent to another unit (this is only applicable to the player's units)
        HashSet<HexController> hexes = HexBoard.GetNeighborHexes(target.CurrentHex, 1, hex => hex != null
                                                                                               && hex.Data.CurrentUnit != null
                                                                                               && hex.Data.CurrentUnit.UnitData.PlayerID == curPlayerID);
        // NOTE: Not checking if the units are in melee range. An attack doesn't make sense otherwise, but other considerations
        //       are UI elements getting very ugly without the units to attack them.
        return hexes.Count >= 1;
    }

    protected override void ApplyCardInternal(UnitController unitToMod)
    {
        base.ApplyCardInternal(unitToMod);
        if (unitToMod == null)
        {
            return;
        }

        // Unit must Retreat in place instead of Defend
        _addedMods.Add(ModifierCombatMoraleAbility.Create(unitToMod, ModifierTiming.PreRetreat, ModifierCombatType.WhenDefender, this));
    }

    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        if (combat == null)
        {
            return base.WillHaveCombatEffect(combat);
        }

        if (combat.CurrentModifierTiming == ModifierTiming.PreRetreat)
        {
            // Does not do anything more if there are no Morale symbols rolled
            return combat.GetDiceWithFace(DieResult.Morale).Count > 0;
        }

        return false;
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        // The first yield makes this a coroutine even on the early-exit path.
        yield return null; // allow the fx test

        // Only interested in PreRetreat modifier effects
        if (combat.CurrentModifierTiming != ModifierTiming.PreRetreat)
        {
            yield break;
        }

        // Add the Pip Effect to show that these dice will have an effect
        GameUICombatResults combatUI = GameUIManager.Instance.CombatArea;
        List<CombatDie> affectedDice = combat.GetDiceWithFace(DieResult.Morale);
        combatUI.AddContinuousPipEffectToDice(affectedDice, EffectType.PipLoreBG);

        // Play sounds
        AudioController.Play(SoundHookID.LorePower_Uthuk_Encircle);

        // Spawn the fx
        EffectFactory.Create(EffectType.Encircle, combat.Attacker.transform.position);

        yield return new WaitForSeconds(2f);

        // The damage is negative: 2 morale dice deal 2 damage to the defender.
        yield return PersistentGameObject.Instance.StartCoroutine(combat.Defender.CoroutineApplyDamage(-affectedDice.Count));
    }
    
    protected override HashSet<UnitController> GetSelectableUnits()
    {
        return GetValidSelectableUnits(this, GameController.Instance.GetNextPlayer().GetAllUnits());
    }

    protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
    {
        if (units.Count != 1)
        {
            DebugBehaviour.Log("LoreCardEncircle - More units than expected. Expected: 1 Received: " + units.Count);
            yield break;
        }

        UnitController unitToMod = units[0];

        yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToMod.transform.position, 0.85f));

        AudioController.Play(SoundHookID.LorePower_Uthuk_Encircle);
        EffectFactory.Create(EffectType.Encircle, units[0].transform.position);

        AddVisualsToTarget(unitToMod);

        // Remove the effect at end of combat phase
        GameController.Instance.PhaseEnded += OnCombatPhaseEnded;

        EndUtility();

        yield return null;
    }

    protected override void RemoveAllLoreCardEffects()
    {
        base.RemoveAllLoreCardEffects();

        if (GameController.Instance != null)
        {
            GameController.Instance.PhaseEnded -= OnCombatPhaseEnded;
        }
    }

    #endregion

    private void OnCombatPhaseEnded(PhaseBase endingPhase)
    {
        RemoveAllLoreCardEffects();
    }

    #region ILoreAdhoc implementation

    void ILoreAdhoc.Reset()
    {
        Reset();
    }

    #endregion
}
