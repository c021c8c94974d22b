/*
 * Base for network messages; the default CoroutineExecute does nothing. CoroutineFirePhaseDone
 * waits half a second, then flags the current phase as network-done only if it is of type T.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class NetMessageBase
{
    public virtual IEnumerator CoroutineExecute() { yield break; }

    protected static IEnumerator CoroutineFirePhaseDone<T>() where T : PhaseBase
    {
        yield return new WaitForSeconds(0.5f);

        T phase = GameController.Instance.CurrentPhase as T;

        if (phase == null)
        {
            ConsoleNGUI.Log("NetMessageBase - Current Phase is not correct Expected: "+typeof(T)+" Actual: "+ GameController.Instance.CurrentPhase.GetType());
            yield break;
        }

        phase.IsNetworkPhaseDone = true;
    }
}
