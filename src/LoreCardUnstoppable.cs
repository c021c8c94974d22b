/*
 * Defensive card that gives the chosen unit a hidden counter-attack-first modifier while it
 * defends, lasting until the opponent's turn ends. CoroutinePerformLoreCardOnSelection records the
 * casting player and subscribes OnPlayerTurnEnded. That handler keeps the effect when the caster's
 * own turn ends and removes it when another player's turn ends. When a combat qualifies,
 * CoroutineDisplayEffect reveals the card to the other side if needed, plays the effect on the
 * defender and hides the modifiers again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Choose target unit. While defending until the opponent's turn ends, 
/// it gets to counter attack first.
/// </summary>
public class LoreCardUnstoppable : LoreCardSelectUnitBase, ILoreAdhoc, IModifierSource
{
    /// <summary>
    /// Null until a unit is selected; the display and turn-end logic both read it to decide who
    /// cast the card.
    /// </summary>
    private PlayerController _castingPlayer;

    public LoreCardUnstoppable()
    {
        _typeID = LoreCardID.Uthuk_Unstoppable;
        _playType = LoreCardPlayType.Defensive;
        _phaseIcon = "PhaseCombat";
        _fxTextKey = "Effect_Unstoppable";
        Cost = 2;
    }

    #region Lore Card Methods
    public float CalculateBestScore()
    {
        // Can't play without a single valid target
        HashSet<UnitController> validTargets = GetSelectableUnits();
        // No selectable unit means the card cannot be played, so it scores -1.
        if (validTargets == null || validTargets.Count == 0)
        {
            return -1f;
        }

        UnitController bestTarget = null;
        // Units are ranked by their hex score, and the best one is stored as Target for the AI
        // play.
        float bestScore = GetBestScoreTargetPairAI(AIBaseLogic.GetHexScoreForUnit, out bestTarget);
        Target = bestTarget;

        return bestScore;
    }

    #endregion Lore Card Methods

    #region LoreCardSelectUnitBase Overrides
    protected override void ApplyCardInternal(UnitController unitToMod)
    {
        base.ApplyCardInternal(unitToMod);

        if (unitToMod == null)
        {
            return;
        }

        ModifierBase modifier = ModifierCombatCounterFirst.Create(unitToMod, ModifierCombatType.WhenDefender, this);
        // Hidden so the opponent does not see it until CoroutineDisplayEffect reveals it in
        // combat.
        modifier.IsHidden = true;

        _addedMods.Add(modifier);
    }

    public override bool WillHaveCombatEffect(CombatResults combat)
    {
        if (combat == null)
        {
            return false;
        }

        // The defender needs to be able to counter attack
        return CombatLogic.CanDefenderCounterAttack(combat.Attacker, combat.Defender);
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        // The card was played face down by the enemy, so it is revealed and its visuals added
        // before the effect plays.
        if (_castingPlayer.IsEnemyToLocalPlayer)
        {
            yield return PersistentGameObject.Instance.StartCoroutine(CoroutineRevealHiddenDefensiveCard(_castingPlayer));
            AddVisualsToTarget(combat.Defender, _castingPlayer);
        }

        yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(combat.Defender.transform.position, 0.85f));
        
        CameraController.Instance.ShakeCamera(0.05f, 0.2f);
        AudioController.Play(SoundHookID.LorePower_Uthuk_Unstoppable);

        EffectFactory.Create(EffectType.Unstoppable, combat.Defender.transform.position);

        yield return new WaitForSeconds(1.5f);

        // Modifiers go back to hidden after the effect has been shown.
        base.SetAllModsVisibility(false);
    }

    protected override IEnumerator CoroutinePerformLoreCardOnSelection(List<UnitController> units)
    {
        _castingPlayer = GameController.Instance.CurrentPlayer;

        foreach (var toModify in units)
        {
            // Only the caster's own side sees the placement effect and visuals at cast time.
            if (_castingPlayer.IsLocalPlayer)
            {
                EffectFactory.Create(EffectType.LoreEffectBlue, toModify.transform.position);
                AddVisualsToTarget(toModify);
            }
        }

        // Unsubscribing first keeps repeated casts from registering the handler twice.
        GameController.Instance.PlayerTurnEnd -= OnPlayerTurnEnded;
        GameController.Instance.PlayerTurnEnd += OnPlayerTurnEnded;
        EndUtility();

        yield return null;
    }

    protected override void RemoveAllLoreCardEffects()
    {
        base.RemoveAllLoreCardEffects();
        // Guards the unsubscribe against GameController.Instance being null.
        if((GameController.Instance != null))
        {
            GameController.Instance.PlayerTurnEnd -= OnPlayerTurnEnded;
        }
    }
    #endregion
    private void OnPlayerTurnEnded(PlayerController endingPlayer)
    {
        // Remove the effects
        // If we are playing pass-and-play - do not clean up the lore card modifiers 
        // unless this is the second turn since we played the card
        if (_castingPlayer == null || _castingPlayer == endingPlayer)
        {
            // If A casts during A's turn, A's own turn end lands here and the effect stays; B's
            // turn end removes it below.
            HidePassiveEffectsForPassAndPlay();
            return;
        }

        // Effect needs to be removed after the opponents turn has ended
        GameUIManager.Instance.HideLoreShieldForPlayer(_castingPlayer);
        // For an enemy caster the hidden lore display is reset to 0, and the actual lore count is
        // shown.
        if (_castingPlayer.IsEnemyToLocalPlayer)
        {
            GameUIManager.Instance.SetHiddenLoreAmountForPlayer(_castingPlayer, 0);
            GameUIManager.Instance.EnemyArea.SetLoreQty(_castingPlayer.Data.LoreCount);
        }

        RemoveAllLoreCardEffects();
    }

    #region ILoreAdhoc
    void ILoreAdhoc.Reset()
    {
        // Forwards the interface call to the inherited Reset.
        Reset();
    }
    #endregion
}
