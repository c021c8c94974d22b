/*
 * Implements a lore card that leaves the next player without actions on their coming turn. Playing
 * it, from either the local or the enemy path, goes through PerformCardPlayLogic. That method
 * records the caster, targets the next player with a hidden after-movement modifier, and waits for
 * a turn to begin. When the caster's own next turn begins, the handler restores the lore display
 * and removes every effect. The AI score is chosen at random, weighted by how many cards the
 * opponent can afford.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// At the beginning of the opponent's turn, they get no actions. Their units will still heal, revive and defend.
/// </summary>
public class LoreCardChaosOfBattle : LoreCardBase, ILoreAdhoc, ILoreTargetPlayer, IModifierSource, ILoreTarget<PlayerController>
{
    // Data
    private PlayerController _castingPlayer; // Player that played the lore card, as opposed to the unit's player which may be different (has used a lore shield)

    public LoreCardChaosOfBattle()
    {
        _typeID = LoreCardID.Uthuk_ChaosOfBattle;
        _playType = LoreCardPlayType.Defensive;
        _phaseIcon = "PhaseCombat";
        Cost = 8;
    }

    /// <summary>
    /// Clears the effects and the target, so the card can be used again.
    /// </summary>
    public void Reset()
    {
        RemoveAllLoreCardEffects();
        Target = null;
    }

    /// <summary>
    /// The chance starts at 0.25 and grows by 0.25 for each card the opponent can afford. Null
    /// cards are skipped. For example, 1 affordable card gives 0.5. In that case the target is set
    /// and 8 is returned about half the time. Otherwise 10 is returned and Target is left as it
    /// was. With 3 or more affordable cards the chance reaches 1, so the result is always 8.
    /// </summary>
    public float CalculateBestScore()
    {
        const float kScoreNormal = 8;
        const float kScoreMax = 10;
        float bonusScorePerExtraLoreCost = 0.25f;

        PlayerController otherPlayer = GameController.Instance.GetNextPlayer();

        float playerHandScore = bonusScorePerExtraLoreCost;
        foreach (LoreCardBase card in otherPlayer.GetLoreHand())
        {
            if (card == null)
            {
                continue;
            }

            if (card.Cost <= otherPlayer.Data.LoreCount)
            {
                playerHandScore += bonusScorePerExtraLoreCost;
            }
        }

        if (FENVIBEXRandom.Random(0f, 1f) <= playerHandScore)
        {
            Target = otherPlayer;
            return kScoreNormal;
        }
        else
        {
            return kScoreMax;
        }
    }

    #region ILoreTargetPlayer implementation

    /// <summary>
    /// Any player is accepted, including null; ApplyToTarget handles null by logging.
    /// </summary>
    public bool IsPlayerTargetValid(PlayerController target)
    {
        // Given that this is a passive effect on the next turn, this is valid for any player
        return true;
    }

    #endregion

    #region ILoreTarget<PlayerController> implementation

    public PlayerController Target { get; set; }

    /// <summary>
    /// A null target logs a warning, and nothing is added.
    /// </summary>
    public void ApplyToTarget(PlayerController target)
    {
        if (target == null)
        {
            DebugBehaviour.LogWarning("LoreCard received argument that was not expected. Expecting PlayController");
            return;
        }

        // Lists all opponent unit actions as exhausted (i.e. after all movement has occured across both players)
        ModifierBase mod = ModifierAfterMovementPhase.Create(target, this);
        mod.IsHidden = true;
        _addedMods.Add(mod);
    }

    /// <summary>
    /// Ignores the argument and removes every effect this card added.
    /// </summary>
    public void RemoveFromTarget(PlayerController target)
    {
        RemoveAllLoreCardEffects();
    }

    #endregion

    #region Inherited Methods

    /// <summary>
    /// Play the card as used by the local player.
    /// </summary>
    public override bool PlayCardLocalPlayer()
    {
        // When the base play fails, no sound plays and no logic runs.
        if (!base.PlayCardLocalPlayer())
        {
            return false;
        }

        AudioController.Play(SoundHookID.LorePower_Uthuk_ChaosOfBattle);

        PerformCardPlayLogic();

        return true;
    }

    /// <summary>
    /// Also drops the turn-begin subscription, so a card removed early does not react later.
    /// </summary>
    protected override void RemoveAllLoreCardEffects()
    {
        base.RemoveAllLoreCardEffects();

        if (GameController.Instance != null)
        {
            GameController.Instance.PlayerTurnBegin -= OnPlayerTurnBegin;
        }
    }

    #endregion

    /// <summary>
    /// Shared by the local and the enemy play paths. The target is always the next player, whatever
    /// Target held before.
    /// </summary>
    private void PerformCardPlayLogic()
    {
        _castingPlayer = GameController.Instance.CurrentPlayer;
        Target = GameController.Instance.GetNextPlayer();

        ApplyToTarget(Target);

        GameController.Instance.PlayerTurnBegin += OnPlayerTurnBegin;

        CardComplete();
    }

    private void OnPlayerTurnBegin(PlayerController startPlayer)
    {
        // Turn starts of other players are ignored, so the modifier lasts through the target's
        // turn. It ends only when the caster's next turn begins.
        if (_castingPlayer == null || startPlayer != _castingPlayer)
        {
            return;
        }

        GameUIManager.Instance.HideLoreShieldForPlayer(_castingPlayer);
        if (_castingPlayer.IsEnemyToLocalPlayer)
        {
            GameUIManager.Instance.SetHiddenLoreAmountForPlayer(_castingPlayer, 0);
            GameUIManager.Instance.EnemyArea.SetLoreQty(_castingPlayer.Data.LoreCount);
        }

        // The handler unsubscribes itself before the general clean-up, which unsubscribes again
        // without harm.
        GameController.Instance.PlayerTurnBegin -= OnPlayerTurnBegin;
        RemoveAllLoreCardEffects();
    }

    public override IEnumerator CoroutineEnemyLoreCardPlayed()
    {
        yield return PersistentGameObject.Instance.StartCoroutine(base.CoroutineEnemyLoreCardPlayed());

        // A cancelled card, for example one stopped by a lore shield, applies nothing.
        if (_wasCancelled)
        {
            yield break;
        }

        PerformCardPlayLogic();

        yield return null;
    }

    #region IModifierSource implementation

    /// <summary>
    /// The IModifierSource members forward to the card's own icon, title and description.
    /// </summary>
    string IModifierSource.IconSpriteName
    {
        get { return IconSpriteName; }
    }

    string IModifierSource.ModifierTitle
    {
        get { return ModifierTitle; }
    }

    string IModifierSource.ModifierDescription
    {
        get { return ModifierDescription; }
    }

    #endregion
}
