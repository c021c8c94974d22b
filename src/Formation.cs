using UnityEngine;
using System.Collections;

public class Formation : MonoBehaviour
{
    // Amount of time it takes for a single unit to reach it's new position when
    // a formation change is triggered.
    private const float kAdjustmentDurationInSeconds = .5f;

    // Formations for three units.
    public Transform ThreePos1;
    public Transform ThreePos2;
    public Transform ThreePos3;

    // Formations for two units.
    public Transform TwoPos1;
    public Transform TwoPos2;

    // Formation for a single unit.
    public Transform OnePos1;

    /// <summary>
    /// Non-null while a formation change runs; it is the lock that makes new requests get dropped
    /// rather than queued.
    /// </summary>
    private IEnumerator _runningFormationCoroutine;

    // Forms one unit. The unit will be moved to the position designated by OnePosX.
    public IEnumerator CoroutineFormation1(UnitSingleAnimController unit1)
    {
        // A missing unit aborts before the lock is taken, so nothing moves.
        if (unit1 == null)
        {
            yield break;
        }

        // A single unit has only one slot, so no closest-slot search is needed.
        yield return StartCoroutine(
            CoroutineBeginFormation(CoroutineSetNewPosition(unit1, OnePos1)));
    }

    // Forms two units. The units will be moved to the position designated by TwoPosX.
    public IEnumerator CoroutineFormation2(
        UnitSingleAnimController unit1,
        UnitSingleAnimController unit2)
    {
        if (unit1 == null || unit2 == null)
        {
            yield break;
        }

        yield return StartCoroutine(
            CoroutineBeginFormation(
                CoroutineFormToClosestPositions(
                    new UnitSingleAnimController[] { unit1, unit2 },
                    new Transform[] { TwoPos1, TwoPos2 })));
    }

    // Forms three units. The units will be moved to the position designated by ThreePosX.
    public IEnumerator CoroutineFormation3(
        UnitSingleAnimController unit1,
        UnitSingleAnimController unit2,
        UnitSingleAnimController unit3)
    {
        if (unit1 == null || unit2 == null || unit3 == null)
        {
            yield break;
        }

        yield return StartCoroutine(
            CoroutineBeginFormation(
                CoroutineFormToClosestPositions(
                    new UnitSingleAnimController[] { unit1, unit2, unit3 },
                    new Transform[] { ThreePos1, ThreePos2, ThreePos3 })));
    }

    // Starts a coroutine for the new formation if there isn't already a
    // formation change in progress. If there is a formation change already
    // in progress this will immediately return.
    private IEnumerator CoroutineBeginFormation(IEnumerator coroutineToRun)
    {
        if (_runningFormationCoroutine != null)
        {
            yield break;
        }

        _runningFormationCoroutine = coroutineToRun;

        yield return StartCoroutine(coroutineToRun);

        // Cleared only when the run finishes; until then every new formation request is ignored.
        _runningFormationCoroutine = null;
    }

    // Moves a series of units to the positions that are closest to their current
    // position.
    private IEnumerator CoroutineFormToClosestPositions(
        UnitSingleAnimController[] units,
        Transform[] positions)
    {
        // Each unit needs exactly one slot; mismatched counts move nothing.
        if (units == null || positions == null || units.Length != positions.Length)
        {
            yield break;
        }

        int indexToMoveTo = -1;
        float closestDistance = float.MaxValue;

        float curDistance = 0;

        // Starting with the first unit, finds the closest position and moves that unit
        // to that position.
        for (int i = 0; i < units.Length; i++)
        {
            // Reset per unit. Assignment is greedy in array order: earlier units choose first,
            // which need not minimise total walking.
            indexToMoveTo = -1;
            closestDistance = float.MaxValue;

            for (int j = 0; j < positions.Length; j++)
            {
                // Slots claimed by earlier units are nulled below, so this skips them.
                if (positions[j] == null)
                {
                    continue;
                }

                // OPTIMIZATION: Technically we don't need to calculate the actual distance,
                // we just need relative distance so we can use SqrMagnitude instead.
                curDistance = Vector3.SqrMagnitude(
                        positions[j].position - units[i].transform.position);

                if (curDistance < closestDistance)
                {
                    closestDistance = curDistance;
                    indexToMoveTo = j;
                }
            }

            // We need to wait for the last units' movement to finish to end the
            // formation change.
            if (i == units.Length - 1)
            {
                yield return StartCoroutine(
                    CoroutineSetNewPosition(units[i], positions[indexToMoveTo]));
            }
            else
            {
                // Not awaited, so all units walk together; each walk lasts the same half second.
                StartCoroutine(CoroutineSetNewPosition(units[i], positions[indexToMoveTo]));
            }

            // We don't want two units to take the new position so we'll 'remove'
            // the new position from the position array.
            positions[indexToMoveTo] = null;
        }
    }

    // Performs the translation of the overworld unit to the new position. The
    // unit will play its walk animation for the movement.
   private IEnumerator CoroutineSetNewPosition(
        UnitSingleAnimController unitToMove,
        Transform newPositionTransform)
    {
        Transform transformToMove = unitToMove.transform;
        float distanceToMoveSquared
            = (transformToMove.position - newPositionTransform.position).sqrMagnitude;

       // If we're close enough to the position we'll just snap to avoid
       // spurious movement.
        if (distanceToMoveSquared <= .001f)
        {
            transformToMove.position = newPositionTransform.position;
            yield break;
        }

        unitToMove.PlayAnimation(UnitSingleAnimController.UnitAnimationState.Walk);

        float startTime = Time.time;
        float percentage = 0.0f;
        Vector3 startingPosition = transformToMove.position;

        // percentage is updated after the Lerp, so the loop ends on the first frame past half a
        // second; at 0.25 s it is 0.5, halfway.
        while (percentage <= 1)
        {
            transformToMove.position = Vector3.Lerp(
                startingPosition,
                newPositionTransform.position,
                percentage);

            percentage = (Time.time - startTime) / kAdjustmentDurationInSeconds;
            yield return null;
        }

        // The last Lerp used the previous frame's percentage, so this lands exactly on the slot.
        transformToMove.position = newPositionTransform.position;
        unitToMove.PlayAnimation(UnitSingleAnimController.UnitAnimationState.Idle);
    }
}
