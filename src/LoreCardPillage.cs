using System.Collections;
using UnityEngine;

/// <summary>
/// Remove up to 2 Lore from your opponent and increase your Lore by 2
/// </summary>
public class LoreCardPillage : LoreCardBase, ILoreAdhoc, ILoreTargetPlayer, ILoreTarget<PlayerController>
{
    /// <summary>
    /// Flat amount both taken from the opponent and granted to the caster; the take is capped by
    /// the opponent's current Lore, the grant is not.
    /// </summary>
    private const int kLoreDiff = 2;

    /// <summary>
    /// Actual amount taken, 0 to 2, so a revert returns exactly what was removed. Example: opponent
    /// at 1 Lore gives up 1, not 2.
    /// </summary>
    private int _opponentLoreRemoved; // Total lore removed by Pillage for proper reverts

    public LoreCardPillage()
    {
        _typeID = LoreCardID.Uthuk_Pillage;
        _playType = LoreCardPlayType.Offensive;
        _phaseIcon = "PhaseCombat";
        Cost = 0;
    }

    #region Lore Card Methods
    public PlayerController Target { get; set; }
    /// <summary>
    /// Can be played if a unit retreated during the opponents previous turn
    /// Does not have to be the local player
    /// </summary>
    public bool IsPlayerTargetValid(PlayerController target)
    {
        // Checks the next player's retreat flag, not the passed target, so any non-null target is
        // valid whenever that flag is set.
        return (target != null) && GameController.Instance.GetNextPlayer().PlayerHadUnitRetreatThisRound;
    }
    public void ApplyToTarget(PlayerController target)
    {
        // Null target makes this a no-op, so no effect plays and no Lore moves.
        if (target == null)
        {
            return;
        }
        // Effects should be applied wherever the card is played
        PersistentGameObject.Instance.StartCoroutine(StartCard());
    }
    public void RemoveFromTarget(PlayerController target)
    {
        // Give the opponent its Lore back and reduce the target's Lore Count by 2
        GameController.Instance.GetNextPlayer().Data.LoreCount += _opponentLoreRemoved;
        // Clamped at zero so a revert after the caster spent Lore never leaves a negative count.
        // Example: caster at 1 Lore drops to 0, not -1.
        target.Data.LoreCount = Mathf.Max(target.Data.LoreCount - kLoreDiff, 0);
    }
    public void Reset()
    {
        Target = null;
    }
    
    public float CalculateBestScore()
    {
        // Flat score of 10 whenever playable; Pillage has no per-target weighting.
        if (IsPlayerTargetValid(GameController.Instance.CurrentPlayer))
        {
            return 10f;
        }

        return 0f;
    }
    #endregion

    #region LoreCardBase Overrides
    public override bool PlayCardLocalPlayer()
    {
        if (!base.PlayCardLocalPlayer())
        {
            return false;
        }

        // Runs on the persistent object so the sequence survives even if the card's own context
        // goes away.
        PersistentGameObject.Instance.StartCoroutine(StartCard());

        return true;
    }
    public override bool CanLoreCardBePlayed()
    {
        if (!base.CanLoreCardBePlayed())
        {
            return false;
        }

        if (!IsPlayerTargetValid(GameController.Instance.CurrentPlayer))
        {
            return false;
        }

        // Mobility and Attack Phase only
        return (GameController.Instance.CurrentPhase is PhaseAttack) ||
               (GameController.Instance.CurrentPhase is PhaseMobility);
    }
    #endregion LoreCardBase Overrides

    private IEnumerator StartCard()
    {
        AudioController.Play(SoundHookID.LorePower_Uthuk_Pillage);

        UIWidget effectTarget = null;
        // Play Effect based on the card owner
        EffectBase pillage = null;
        if (GameController.Instance.IsCurrentPlayerLocalPlayer)
        {
            // Use enemy lore count
            effectTarget = GameUIManager.Instance.EnemyArea.LblEnemyLoreQty;
            pillage = EffectFactory.Create(EffectType.PillageEnemy, effectTarget.transform.position);
        }
        else
        {
            // Use local lore count
            effectTarget = GameUIManager.Instance.LoreArea.LblLoreQty;
            pillage = EffectFactory.Create(EffectType.Pillage, effectTarget.transform.position);
        }


        // Assumes the created effect carries a RenderQueueModifier; pointing it at the Lore label
        // keeps the effect drawn against that widget.
        RenderQueueModifier _renderQue = pillage.gameObject.GetComponent<RenderQueueModifier>();
        _renderQue.Target = effectTarget;

        yield return new WaitForSeconds(0.2f);
        CameraController.Instance.ShakeCamera(0.05f, 0.5f);
        // Lore is removed from the other player
        PlayerController opponent = GameController.Instance.GetNextPlayer();
        // Computed at play time and stored, since RemoveFromTarget relies on this value to refund
        // the opponent.
        _opponentLoreRemoved = Mathf.Min(opponent.Data.LoreCount, kLoreDiff);
        opponent.Data.LoreCount -= _opponentLoreRemoved;
        GameUIManager.Instance.SetLoreQtyForPlayer(opponent);

        yield return new WaitForSeconds(1f);

        // Give the current player the Lore
        GameController.Instance.CurrentPlayer.Data.LoreCount += kLoreDiff;
        GameUIManager.Instance.ShowLoreQtyChange(GameController.Instance.CurrentPlayer);

        yield return new WaitForSeconds(.5f);
        CardComplete(null);
    }

    #region Networking
    public override IEnumerator CoroutineEnemyLoreCardPlayed()
    {
        yield return PersistentGameObject.Instance.StartCoroutine(base.CoroutineEnemyLoreCardPlayed());
        // Cancelled by overrides
        if (_wasCancelled)
        {
            yield break;
        }

        yield return PersistentGameObject.Instance.StartCoroutine(StartCard());
    }
    #endregion Networking
}
