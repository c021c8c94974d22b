/*
 * Implements a defensive lore card: when an enemy makes a melee attack on the chosen unit, the
 * hits it rolls are cancelled and dealt back to the attacker. Playing the card records the casting
 * player, puts a hidden PreDamage modifier on the unit and subscribes to turn-end events. In
 * combat, WillHaveCombatEffect decides whether the card applies. CoroutineDisplayEffect then
 * reveals the card when needed, damages the attacker and voids the hit dice. A turn ending for any
 * player other than the caster removes all of it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// When an enemy melee attack against the target unit rolls hits, those hits are cancelled and turned back on the attacker.
/// </summary>
public class LoreCardBoneSpurs : LoreCardSelectUnitBase, ILoreAdhoc, IModifierSource
{
    // Data
    private PlayerController _castingPlayer; // Player that played the lore card, as opposed to the unit's player which may be different (has used a lore shield)

    /// <summary>
    /// Sets the card's identity: a defensive combat-phase card costing 5 lore.
    /// </summary>
    public LoreCardBoneSpurs()
    {
        _typeID = LoreCardID.Uthuk_BoneSpurs;
        _playType = LoreCardPlayType.Defensive;
        _phaseIcon = "PhaseCombat";
        _fxTextKey = "Effect_BoneSpurs";
        Cost = 5;
    }

    /// <summary>
    /// AI scoring. It returns -1 when there is no selectable unit. Otherwise it takes the best unit
    /// by hex score and stores it as Target, so the later play uses the unit that was scored.
    /// </summary>
    public float CalculateBestScore()
    {
        HashSet<UnitController> playerUnits = GetSelectableUnits();
        if (playerUnits == null || playerUnits.Count == 0)
        {
            return -1;
        }

        UnitController unitTarget;
        float bestScore = GetBestScoreTargetPairAI(AIBaseLogic.GetHexScoreForUnit, out unitTarget);
        Target = unitTarget;
        return bestScore;
    }

    #region Inherited Methods

    /// <summary>
    /// The base call runs first and gets the same unit, even when that unit is null; only the
    /// modifier step is skipped for null.
    /// </summary>
    protected override void ApplyCardInternal(UnitController unitToMod)
    {
        base.ApplyCardInternal(unitToMod);
        if (unitToMod == null)
        {
            return;
        }

        // The dummy modifier does nothing by itself. It ties the unit to this card as the modifier
        // source, at PreDamage while the unit defends, so combat asks this card about its effect.
        ModifierBase mod = ModifierCombatDummy.Create(unitToMod, ModifierTiming.PreDamage, ModifierCombatType.WhenDefender, this);
        // Hidden until it fires; CoroutineDisplayEffect reveals it for an enemy caster and hides
        // the mods again when done.
        mod.IsHidden = true;
        _addedMods.Add(mod);
    }

    /// <summary>
    /// Returns false for missing combat or attacker data.
    /// </summary>
    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        if (combat == null || combat.Attacker == null || combat.Attacker.UnitData == null)
        {
            return false;
        }

        // Check only melee attacks that roll a hit (cannot decrement dice any lower than 0)
        return combat.GetDieFaceCount(DieResult.Hit) > 0 && !combat.Attacker.UnitData.IsRanged;
    }

    /// <summary>
    /// Order matters here. The hit dice are collected and counted before each one is set to
    /// Invalid. Setting them first would leave nothing to count and nothing to turn back on the
    /// attacker.
    /// </summary>
    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        // An opponent's hidden defensive card is revealed to the local player before its effect
        // plays.
        if (_castingPlayer.IsEnemyToLocalPlayer)
        {
            yield return PersistentGameObject.Instance.StartCoroutine(CoroutineRevealHiddenDefensiveCard(_castingPlayer));
            AddVisualsToTarget(combat.Defender, _castingPlayer);
        }

        yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(combat.Defender.transform.position, 0.85f));

        GameUICombatResults combatUI = GameUIManager.Instance.CombatArea;
        List<CombatDie> dice = combat.GetDiceWithFace(DieResult.Hit);
        yield return PersistentGameObject.Instance.StartCoroutine(combatUI.CoroutineAnimateRevealResults(dice));
        combatUI.AddContinuousPipEffectToDice(dice, EffectType.PipLoreBG);

        CameraController.Instance.ShakeCamera(0.05f, 0.2f);
        AudioController.Play(SoundHookID.LorePower_Uthuk_BoneSpurs);
        EffectFactory.Create(EffectType.BoneSpurs, combat.Defender.transform.position);

        yield return new WaitForSeconds(1.0f);

        yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineFrameCombat(combat.Attacker.transform.position, combat.Defender.transform.position));
        // The amount is the negated number of hit dice. For example, 3 hits are passed as -3
        // against the attacker.
        yield return PersistentGameObject.Instance.StartCoroutine(DamageLogic.CoroutineDamageOutOfCombat(combat.Attacker, -dice.Count));

        yield return new WaitForSeconds(1.0f);

        // Setting each hit die to Invalid cancels those hits, so the defender takes no damage from
        // them.
        foreach (CombatDie die in dice)
        {
            die.Result = DieResult.Invalid;
        }
        SetAllModsVisibility(false);
    }

    protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
    {
        // The caster is stored apart from the unit's owner; turn-end handling and the lore display
        // clean-up depend on it.
        _castingPlayer = GameController.Instance.CurrentPlayer;

        // NOTE: The target UI elements are not visible until the combat occurs, so no target animation

        foreach (UnitController toModify in units)
        {
            // The placement effect shows only for a local caster, so an opponent's card stays
            // unseen until combat.
            if (_castingPlayer.IsLocalPlayer)
            {
                EffectFactory.Create(EffectType.LoreEffectBlue, toModify.transform.position);
            }
        }

        // Unsubscribing first means that playing again never registers the handler twice.
        GameController.Instance.PlayerTurnEnd -= OnPlayerTurnEnded;
        GameController.Instance.PlayerTurnEnd += OnPlayerTurnEnded;

        EndUtility();

        yield return null;
    }

    /// <summary>
    /// Besides the base clean-up, it unsubscribes, hides the caster's lore shield, and for an enemy
    /// caster clears the hidden lore amount and shows the real lore count again.
    /// </summary>
    protected override void RemoveAllLoreCardEffects()
    {
        base.RemoveAllLoreCardEffects();

        if (GameController.Instance != null)
        {
            GameController.Instance.PlayerTurnEnd -= OnPlayerTurnEnded;
        }
        if (GameUIManager.Instance != null)
        {
            GameUIManager.Instance.HideLoreShieldForPlayer(_castingPlayer);
        }
        if (_castingPlayer != null && _castingPlayer.IsEnemyToLocalPlayer)
        {
            GameUIManager.Instance.SetHiddenLoreAmountForPlayer(_castingPlayer, 0);
            GameUIManager.Instance.EnemyArea.SetLoreQty(_castingPlayer.Data.LoreCount);
        }
    }

    #endregion

    /// <summary>
    /// The effects are removed once a turn other than the casting player's has ended.
    /// </summary>
    private void OnPlayerTurnEnded(PlayerController endingPlayer)
    {
        // Example: player A plays the card in A's turn. When A's turn ends, only the pass-and-play
        // visuals are hidden. When B's turn ends, the effect is removed. With no recorded caster,
        // only the hide branch runs.
        if (_castingPlayer == null || _castingPlayer == endingPlayer)
        {
            HidePassiveEffectsForPassAndPlay();
        }
        else
        {
            GameUIManager.Instance.HideLoreShieldForPlayer(_castingPlayer);
            RemoveAllLoreCardEffects();
        }
    }

    #region ILoreAdhoc implementation

    /// <summary>
    /// Forwards the interface call to the class's own Reset.
    /// </summary>
    void ILoreAdhoc.Reset()
    {
        Reset();
    }

    #endregion
}
