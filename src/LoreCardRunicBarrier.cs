/*
 * Lets a player cancel the opponent's next lore power. The card can be played by the local player
 * or received as an enemy play. Either way it runs PerformCardPlayLogic, which records the caster,
 * puts a ModifierPlayerCancelLorePower on the next player and subscribes to PlayerTurnBegin. When
 * the effect is displayed, CoroutineDisplayEffect plays the cancel animation, placed according to
 * whether the caster is local, and removes the card's effects. Otherwise they are removed when the
 * caster's own turn starts again. The AI decides whether to play it through CalculateBestScore.
 */
using System.Collections;
using UnityEngine;

public class LoreCardRunicBarrier : LoreCardBase, ILoreAdhoc, ILoreTargetPlayer, IModifierSource, ILoreTarget<PlayerController>
{
    /// <summary>
    /// The player who played the card, used to place the cancel effect, to hide that player's lore
    /// shield and to recognise the caster's next turn.
    /// </summary>
    private PlayerController _castingPlayer;

    #region ILoreTargetPlayer

    public PlayerController Target { get; set; }

    public void ApplyToTarget(PlayerController target)
    {
        if (target == null)
        {
            DebugBehaviour.LogWarning("LoreCard received argument that was not expected. Expecting PlayController");
            return;
        }
        _addedMods.Add(ModifierPlayerCancelLorePower.Create(target, this));
    }

    public void RemoveFromTarget(PlayerController target)
    {
        // The argument is ignored; every modifier the card added is removed.
        RemoveAllLoreCardEffects();
    }
    #endregion

    #region Ctor
    public LoreCardRunicBarrier()
    {
        _typeID = LoreCardID.Daqan_RunicBarrier;
        _playType = LoreCardPlayType.Defensive;
        _phaseIcon = "PhaseCombat";

        Cost = 2;
    }

    #endregion

    #region ILoreAdhoc

    public void Reset()
    {
        RemoveAllLoreCardEffects();
        Target = null;
    }

    public float CalculateBestScore()
    {
        float prob = 0.1f; // The probability that the AI will play the card at all
        PlayerController enemy = GameController.Instance.GetNextPlayer();
        // Bump up the probability if the player has more expensive cards
        foreach (var card in enemy.GetLoreHand())
        {
            if (card == null)
                continue;

            // Each card in the enemy's hand whose cost fits the enemy's lore count doubles the
            // chance. Two such cards give 0.4, and four give 1.6, which makes the play certain.
            if (card.Cost <= enemy.Data.LoreCount)
            {
                prob *= 2.0f;
            }
        }

        // Target is set only when the draw succeeds, and the score is all or nothing.
        if (FENVIBEXRandom.Random(0.0f, 1.0f) <= prob)
        {
            Target = enemy;
            return 1.0f;
        }
        else
        {
            return 0.0f;
        }
    }
    #endregion

    #region BaseCard and LoreCardBase Overrides
    public bool IsPlayerTargetValid(PlayerController target)
    {
        return true;
    }

    public override bool PlayCardLocalPlayer()
    {
        if (!base.PlayCardLocalPlayer())
            return false;
        PerformCardPlayLogic();

        return true;
    }

    public override IEnumerator CoroutineDisplayEffect(CombatResults combat)
    {
        AudioController.Play(SoundHookID.LorePower_Daqan_RunicBarrier);
        if (_castingPlayer == null)
        {
            DebugBehaviour.Log("Runic Barrier Casting Player is null, unable to determine spawn point");
            yield break;
        }

        var cancelFx = GameUIManager.Instance.LoreArea.FxLoreCancel;
        // For a local caster the effect runs on its own behind a short fixed delay. For an enemy
        // caster the coroutine waits for the effect to finish and then closes the enlarged lore
        // card views.
        if (_castingPlayer.IsLocalPlayer)
        {
            cancelFx.transform.position = GameUIManager.Instance.NotificationArea.LoreNotification.transform.position;
            PersistentGameObject.Instance.StartCoroutine(cancelFx.CoroutineDisplayEffect());

            yield return new WaitForSeconds(0.25f);
        }
        else
        {
            cancelFx.transform.position = GameUIManager.Instance.LoreArea.GetCastingLoreCardPos();
            yield return PersistentGameObject.Instance.StartCoroutine(cancelFx.CoroutineDisplayEffect());
            GameUIManager.Instance.LoreArea.LoreDialogBig.HideDialog();
            GameUIManager.Instance.LoreArea.HideExpandedView();
        }

        GameUIManager.Instance.HideLoreShieldForPlayer(_castingPlayer);

        RemoveAllLoreCardEffects();
    }


    protected override void RemoveAllLoreCardEffects()
    {
        base.RemoveAllLoreCardEffects();
        if (GameController.Instance != null)
        {
            GameController.Instance.PlayerTurnBegin -= OnPlayerTurnBegin;
        }

        // For an enemy caster, the hidden lore amount is cleared and the enemy lore counter is
        // refreshed from the caster's actual lore.
        if (_castingPlayer != null && _castingPlayer.IsEnemyToLocalPlayer)
        {
            GameUIManager.Instance.SetHiddenLoreAmountForPlayer(_castingPlayer, 0);
            GameUIManager.Instance.EnemyArea.SetLoreQty(_castingPlayer.Data.LoreCount);
        }
    }



    #endregion

    #region protected Methods
    private void PerformCardPlayLogic()
    {
        // The caster is taken as the current player and the target as the next player, so the
        // cancel modifier sits on the opponent.
        _castingPlayer = GameController.Instance.CurrentPlayer;
        ApplyToTarget(GameController.Instance.GetNextPlayer());
        GameController.Instance.PlayerTurnBegin += OnPlayerTurnBegin;
        CardComplete(null);
    }

    private void OnPlayerTurnBegin(PlayerController startPlayer)
    {
        // I don't want the card to be reved if I'm Pass 'n play ing. Both of these will get called.
        if (startPlayer != _castingPlayer)
            return;
        // Reaching the caster's turn means the barrier was not displayed during the opponent's
        // turn, since displaying it already unsubscribes this handler; the shield is hidden and
        // the modifier removed.
        GameUIManager.Instance.HideLoreShieldForPlayer(_castingPlayer);
        RemoveAllLoreCardEffects();
    }


    public override IEnumerator CoroutineEnemyLoreCardPlayed()
    {
        yield return PersistentGameObject.Instance.StartCoroutine(base.CoroutineEnemyLoreCardPlayed());

        // A play cancelled during the base reveal skips the card's logic.
        if (_wasCancelled)
            yield break;

        PerformCardPlayLogic();

        yield return null;
    }
    #endregion


    #region IModifierSource

    /// <summary>
    /// These explicit members forward to the card's own IconSpriteName, ModifierTitle and
    /// ModifierDescription.
    /// </summary>
    string IModifierSource.IconSpriteName
    {
        get
        {
            return IconSpriteName;
        }
    }

    string IModifierSource.ModifierTitle
    {
        get
        {
            return ModifierTitle;
        }
    }

    string IModifierSource.ModifierDescription
    {
        get
        {
            return ModifierDescription;
        }
    }
    #endregion
}
