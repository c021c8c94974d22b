/*
 * Replays the remote lore phase for the current player. It draws _numCards lore cards, adds
 * _numPts to the lore count, discards the hand card at _discardHandIndex when that index is in
 * range, then flags PhaseLore done.
 */
using UnityEngine;
using System.Collections;

using System;

[Serializable]
public class NetMessagePhaseLore : NetMessageBase
{
    public int _numCards;
    public int _numPts;
    public int _discardHandIndex;

    /// <summary>
    /// With -1 counts the draw loop runs zero times and the discard range check fails.
    /// </summary>
    public NetMessagePhaseLore()
    {
        _numCards = -1;
        _numPts = -1;
        _discardHandIndex = -1;
    }

    public NetMessagePhaseLore(int numCards, int numPts, int discardHandIndex)
    {
        _numCards = numCards;
        _numPts = numPts;
        _discardHandIndex = discardHandIndex;
    }

    public override IEnumerator CoroutineExecute()
    {
        GameUIManager gameUI = GameUIManager.Instance;
        PlayerController curPlayer = GameController.Instance.CurrentPlayer;

        // Draw cards
        for(int i = 0; i < _numCards; i++)
        {
            curPlayer.DrawLoreCardIntoHand();
        }
            
        // Import lore count
        curPlayer.Data.LoreCount += _numPts;
        gameUI.ShowLoreQtyChange(curPlayer);

        // Discard lore card based on handIndex
        LoreCardBase[] handForPlayer = curPlayer.GetLoreHand();
        if (handForPlayer == null)
        {
            ConsoleNGUI.Log("NetMessagePhaseLore: lore hand is null for player: "+curPlayer);
            // Returning here skips the phase-done step below.
            yield break;
        }

        // An out-of-range index skips the discard but still ends the phase. For example, index 5
        // in a four-card hand goes straight to the phase-done step.
        if (_discardHandIndex >= 0 && _discardHandIndex < handForPlayer.Length)
        {
            LoreCardBase cardToDiscard = handForPlayer[_discardHandIndex];
            if (cardToDiscard == null)
            {
                ConsoleNGUI.Log("NetMessagePhaseLore - Lore card at index: "+_discardHandIndex+ " is null unable to discard");
                // Returning here also skips the phase-done step.
                yield break;
            }

            curPlayer.DiscardLoreCardFromHand(cardToDiscard);
        }

        yield return PersistentGameObject.Instance.StartCoroutine(CoroutineFirePhaseDone<PhaseLore>());
    }
}
