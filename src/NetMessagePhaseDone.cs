/*
 * Flags whichever phase is current as network-done, waiting a frame at a time while none is set.
 * It checks no phase type.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class NetMessagePhaseDone : NetMessageBase
{
    public NetMessagePhaseDone() : base() { }

    public override IEnumerator CoroutineExecute()
    {
        PhaseBase curPhase = GameController.Instance.CurrentPhase;
        while (curPhase == null)
        {
            yield return null;
            curPhase = GameController.Instance.CurrentPhase;
        }

        curPhase.IsNetworkPhaseDone = true;

        yield return null;
    }
}
