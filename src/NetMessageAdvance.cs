/*
 * Carries a destination hex ID and adds it to UtilityAdvance.NetAdvanceDecisions when executed. As
 * a priority message, NetworkMessageController runs it on arrival instead of queuing it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class NetMessageAdvance : NetPriorityMessageBase
{
    public uint _hexDestinationID;

    public NetMessageAdvance() : base() { }


    public NetMessageAdvance(uint hexDestination)
    {
        _hexDestinationID = hexDestination;
    }

    public override IEnumerator CoroutineExecute()
    {
        // Enqueue destination so the attackers know where to go
        UtilityAdvance.NetAdvanceDecisions.Enqueue(_hexDestinationID);

        ConsoleNGUI.Log("Enqueuing Advance Decision: "+_hexDestinationID);

        yield return null;
    }
}
