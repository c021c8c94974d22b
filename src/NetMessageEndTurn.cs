/*
 * Flags PhaseEndTurn as turned over by the network. Until that phase is current, it warns and
 * polls each frame, which holds NetworkMessageController's queue.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class NetMessageEndTurn : NetMessageBase
{
    public NetMessageEndTurn() : base() { }

    public override IEnumerator CoroutineExecute()
    {
	    PhaseEndTurn curPhase = GameController.Instance.CurrentPhase as PhaseEndTurn;

	    while (curPhase == null)
	    {
		    DebugBehaviour.LogWarning("NetMessageEndTurn.Execute() - current phase is null");
		    yield return null;
		    curPhase = GameController.Instance.CurrentPhase as PhaseEndTurn;
	    }

	    curPhase.IsNetworkTurnOver = true;
    }
}
