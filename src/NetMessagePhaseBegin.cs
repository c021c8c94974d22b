/*
 * Holds the message queue until a phase begins. It ends at once when the current phase's ToString
 * already equals _phaseClassName. Otherwise it subscribes to PhaseBegan, yields each frame until
 * any phase begins, then unsubscribes.
 */
using System;
using UnityEngine;
using System.Collections;

public class NetMessagePhaseBegin : NetMessageBase
{
    public string _phaseClassName;

    /// <summary>
    /// This is not serialized, so it is purely a local wait flag, cleared by OnNewPhase.
    /// </summary>
    [NonSerialized]
    bool _waitFlag = true;

    public NetMessagePhaseBegin() : base() {}
    public NetMessagePhaseBegin(string phaseName)
    {
		_phaseClassName = phaseName;
    }

    public override IEnumerator CoroutineExecute()
    {
        // Already started this phase so skip it
        if (GameController.Instance.CurrentPhase != null && GameController.Instance.CurrentPhase.ToString() == _phaseClassName)
        {
            yield break;
        }

        GameController.Instance.PhaseBegan += OnNewPhase;
        
        while(_waitFlag)
        {
            yield return null;
        }

        GameController.Instance.PhaseBegan -= OnNewPhase;
    }

    void OnNewPhase(PhaseBase startingPhase)
    {
        _waitFlag = false;
    }

    public override string ToString()
    {
        return string.Format("[NetMessagePhaseBegin: {0}]", _phaseClassName);
    }
}
