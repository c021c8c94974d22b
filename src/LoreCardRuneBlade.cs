/*
 * Gives one chosen attacking unit two extra combat dice and a lore ability that acts at the
 * PreLore step. After the unit is selected, CoroutinePerformLoreCardOnSelection adds the visuals
 * and modifiers and subscribes to PhaseEnded, and the first phase end afterwards removes every
 * effect. During combat, WillHaveCombatEffect reports an effect at PreLore only when Lore faces
 * were rolled. CoroutineDisplayEffect then highlights those dice and runs the damage sequence once
 * per combat, remembered through _displayedCombat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoreCardRuneBlade : LoreCardSelectUnitBase, ILorePredetermine, IModifierSource
{
    /// <summary>
    /// Last combat whose effect was shown; compared by reference so repeated display calls for the
    /// same combat do nothing.
    /// </summary>
    private CombatResults _displayedCombat;

    #region Ctor
    public LoreCardRuneBlade()
    {
        _typeID = LoreCardID.Daqan_RuneBlade;
        _playType = LoreCardPlayType.Offensive;
        _phaseIcon = "PhaseCombat";
        _fxTextKey = "Effect_RuneBlade";

        Cost = 5;
    }
    #endregion

    #region LoreCardBase Overrides
    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        if (combat == null)
        {
            return base.WillHaveCombatEffect(combat);
        }

        // At PreLore the card matters only if at least one die shows the Lore face; other timings
        // defer to the base rule.
        if (combat.CurrentModifierTiming == ModifierTiming.PreLore)
        {
            return combat.GetDiceWithFace(DieResult.Lore).Count > 0;
        }
        else
        {
            return base.WillHaveCombatEffect(combat);
        }
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        yield return null;

        if (combat == _displayedCombat || combat.CurrentModifierTiming != ModifierTiming.PreLore)
            yield break;

        var affectedDice = combat.GetDiceWithFace(DieResult.Lore);

        GameUIManager.Instance.CombatArea.AddContinuousPipEffectToDice(affectedDice, EffectType.PipLoreBG);

        EffectFactory.Create(EffectType.LoreEffectBlue, combat.Attacker.transform.position);

        _displayedCombat = combat;

        // The amount passed is the Lore die count negated, so two Lore dice give -2. The callback
        // adds the rune blade hit particles to each unit object the sequence hands it.
        yield return PersistentGameObject.Instance.StartCoroutine(
            DamageLogic.CoroutineCombatDamageSequence(-affectedDice.Count, combat,
                (UnitSingleEffectsSpawn spawnComp) => SpawnRuneBladeParticleOnUnit(spawnComp.gameObject))
        );

        AudioController.Play(SoundHookID.LorePower_Daqan_RuneBladeDamage);
    }


    public override bool CanLoreCardBePlayed()
    {
        if (!base.CanLoreCardBePlayed())
            return false;

        // The tutorial phase skips the attack-phase checks below.
        if (GameController.Instance.CurrentPhase is PhaseTutorial)
        {
            return true;
        }

        var _phaseAttack = GameController.Instance.CurrentPhase as PhaseAttack;
        if (_phaseAttack == null)
            return false;
        if (_phaseAttack != null && _phaseAttack.FindUnitsThatCanAttack().Count <= 0)
            return false;

        return true;
    }


    protected override void ApplyCardInternal(UnitController unitToMod)
    {
        base.ApplyCardInternal(unitToMod);
        if (unitToMod == null)
            return;
        // Two extra dice and a PreLore lore ability, both active only while the unit is the
        // attacker, are kept in _addedMods for removal at phase end.
        _addedMods.Add(ModifierCombatDieQuantity.Create(unitToMod, 2, ModifierCombatType.WhenAttacker, this));
        _addedMods.Add(ModifierCombatLoreAbility.Create(unitToMod, ModifierTiming.PreLore, ModifierCombatType.WhenAttacker, this));
    }


    protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
    {
        // Exactly one unit must be selected; otherwise the count is logged and nothing is applied.
        if (units.Count != 1)
        {
            DebugBehaviour.Log("LoreCardRuneBlade - More units than expected. Expected: 1 Received: " + units.Count);
            yield break;
        }

        var unitToMod = units[0];

        if (unitToMod == null)
            yield break;

        // Set up Camera
        yield return PersistentGameObject.Instance.StartCoroutine(
            CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitToMod.transform.position, 0.85f));

        AddVisualsToTarget(unitToMod);

        // The handler runs on whatever phase ends next and removes the card's effects then.
        GameController.Instance.PhaseEnded += OnAttackPhaseDone;

        AudioController.Play(SoundHookID.LorePower_Daqan_RuneBlade);

        EffectFactory.Create(EffectType.RuneBlade, unitToMod.transform.position, Faction.Daqan);

        CameraController.Instance.ShakeCamera(0.05f, 0.5f);

        HexBoard.UnselectHex();

        EndUtility();

        yield return new WaitForSeconds(2.0f);

        yield return null;
    }

    private void OnAttackPhaseDone(PhaseBase donePhase)
    {
        // Unsubscribes before removing effects so the cleanup happens only once.
        GameController.Instance.PhaseEnded -= OnAttackPhaseDone;

        RemoveAllLoreCardEffects();
    }

    private void SpawnRuneBladeParticleOnUnit(GameObject targetUnit)
    {
        UnitSingleEffectsSpawn comp = targetUnit.GetComponentInChildren<UnitSingleEffectsSpawn>();
        if (comp != null)
        {
            comp.SpawnCustomHitParticles(EffectType.RuneBladeHit);
        }
    }


    public override bool CanBePlayedOnUnit(UnitController target)
    {
        return base.CanBePlayedOnUnit(target) && target.CanAttack();
    }
    #endregion

    #region ILorePredetermine
    void ILorePredetermine.Reset()
    {
        Reset();
    }
    #endregion
}
