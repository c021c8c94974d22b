/*
 * Moves a unit, by ID, to a hex, by ID, during the movement phase. It awaits the phase's move
 * coroutine so later queued messages wait. In any other phase it logs the actual phase type and
 * stops.
 */
using UnityEngine;
using System.Collections;

public class NetMessageMove : NetMessageBase
{
    public uint _unitMovingID;
    public uint _unitDestinationID;

    public NetMessageMove() : base() { }

    public NetMessageMove(uint unitID, uint hexID)
    {
        _unitMovingID = unitID;
        _unitDestinationID = hexID;
    }

    public override IEnumerator CoroutineExecute()
    {
        PhaseMove phase = GameController.Instance.CurrentPhase as PhaseMove;
        if (phase == null)
        {
            ConsoleNGUI.Log("NetMessageMove - Expected: Movement Actual: "+GameController.Instance.CurrentPhase.GetType());
            yield break;
        }

        yield return phase.StartCoroutine(phase.CoroutineNetMoveUnitToHex(_unitMovingID, _unitDestinationID));
    }
}
