/*
 * Replays the current player's lore card from a hand index and target IDs. It awaits
 * CoroutineNetCardPlayed on PersistentGameObject, so later queued messages wait for it to finish.
 */
using UnityEngine;
using System.Collections;

public class NetMessageLoreCardPlayed : NetMessageBase
{
    public int _curPlayerHandIndex;
    public uint[] _cardTargets;

    public NetMessageLoreCardPlayed() : base() { }

    public NetMessageLoreCardPlayed(int playerHandIndex, uint[] targets)
    {
        _curPlayerHandIndex = playerHandIndex;
        _cardTargets = targets;
    }

    public override IEnumerator CoroutineExecute()    
    {
        yield return PersistentGameObject.Instance.StartCoroutine
			(GameController.Instance.CurrentPlayer.CoroutineNetCardPlayed(_curPlayerHandIndex, _cardTargets));
    }
}
