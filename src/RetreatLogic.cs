using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Handles the unit retreat logic. Should find a target for a unit to retreat to.
/// </summary>
public class RetreatLogic
{
    // -------------------------------------
    // Constants
    // -------------------------------------
    public const int kEdgeCaseSlope = 3;    // Edge Case #1 = 1:3

    // -------------------------------------
    // Singleton stuff
    // -------------------------------------
    private static RetreatLogic _instance;

    private RetreatLogic() { }

    public static RetreatLogic Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new RetreatLogic();
            }
            return _instance;
        }
    }

    // -------------------------------------
    // Retreat Path
    // -------------------------------------

    public List<AStarNode> GetRetreatPath(HexController startHex, HexController forcingRetreatHex, int numberOfRetreats, int forcingPlayerId)
    {
        bool isSupported = false;
        return GetRetreatPath(startHex, forcingRetreatHex, numberOfRetreats, forcingPlayerId, out isSupported);
    }

    /// <summary>
    /// Returns null when no retreat is asked for or the start hex has no unit. Otherwise the path
    /// always begins with the start hex, so the hexes actually moved equal Count - 1.
    /// </summary>
    public List<AStarNode> GetRetreatPath(HexController startHex, HexController forcingRetreatHex, int numberOfRetreats, int forcingPlayerId, out bool isSupported)
    {
        // Start with the starthex as a valid position and remaining hexes to retreat
        isSupported = false;

        // If the unit is no longer there, we cannot retreat them.
        if(numberOfRetreats == 0 || startHex.Data.CurrentUnit == null)
        {
            return null;
        }

        List<AStarNode> path = new List<AStarNode>();
        path.Add(startHex.Node);

        // Determine which direction the path is going to go
        UnitController unit = startHex.Data.CurrentUnit;

        // Check to see if the attacking unit will cause a break in ZOC
        bool zocBreakDueToAttacker = unit.CombatStartHex != null && unit.CombatStartHex != startHex && startHex.StopsMovement(unit);
        // A unit with a defensive no-retreat modifier also fails the first step, so its path holds
        // only the start hex and all its retreats stay unspent.
        zocBreakDueToAttacker |= !CanStartRetreat(unit);

        // There are 8 different possibilities for the retreat direction.  Get the deltaX and deltaY.
        int deltaX;
        int deltaY;
        GetHexDelta(startHex, forcingRetreatHex, out deltaX, out deltaY, forcingPlayerId);

        // Iterate through the hexes, adding new target hexes to the path.
        HexController prevHex = startHex;
        HexController targetHex = null;
        for(int i = 0; i < numberOfRetreats; ++i)
        {
            // Each step adds the same delta to the previous hex, so the path is a straight line in
            // one of the directions GetHexDelta yields.
            int targetX = prevHex.Data.CoordinateX + deltaX;
            int targetZ = prevHex.Data.CoordinateZ + deltaY;
            targetHex = HexBoard.GetHex(targetX, targetZ);

            if (CanRetreatToHex(unit, targetHex) && !zocBreakDueToAttacker)
            {
                path.Add(targetHex.Node);
                // A hex that stops movement is still entered, but the retreat ends there even if
                // retreats remain.
                if (targetHex.StopsMovement(unit))
                {
                    // After a stop, support is judged by the next hex along the same line, not by
                    // the hex the unit stops on.
                    targetHex = HexBoard.GetHex(targetX + deltaX, targetZ + deltaY);
                    break;  // We've stopped moving so do not continue to the next hex with the path.
                }
                prevHex = targetHex;
            }
            else
            {
                // We've either run out of board or reached a speed blocking point.
                break;
            }
        }
        
        // Check to see if the unit is being supported once it gets to the target hex.
        if(targetHex != null)
        {
            isSupported = IsHexSupporting(targetHex, unit);
        }

        return path;
    }

    // -------------------------------------
    // Coroutine Execution
    // -------------------------------------
    public IEnumerator CoroutineRetreatSequence(CombatResults combat, int numRetreats)
    {
        bool isSupported = false;

        // There should be a valid combat...
        if (combat != null && !combat.Defender.UnitData.IsDead && !combat.Attacker.UnitData.IsDead)
        {
            // NOTE: This block of code is dedicated to the Retreat Qty change ModifierTiming.  It is the only two cards that
            //       use it as of now Aug-26-2013.  @See StepKeenPerception.
            int retreats = numRetreats;
            // Attacker modifiers count only when offensive and defender modifiers only when
            // defensive. They run in that order, each taking the previous result.
            HashSet<ModifierCombatRetreatQty> modifiers = combat.Attacker.GetModifiers<ModifierCombatRetreatQty>();
            foreach (ModifierCombatRetreatQty retreatQty in modifiers)
            {
                if (retreatQty.IsOffensive())
                {
                    retreats = retreatQty.ApplyRetreatModification(retreats);
                }
            }

            modifiers = combat.Defender.GetModifiers<ModifierCombatRetreatQty>();
            foreach (ModifierCombatRetreatQty retreatQty in modifiers)
            {
                if (retreatQty.IsDefensive())
                {
                    retreats = retreatQty.ApplyRetreatModification(retreats);
                }
            }

            // The timing window opens only if the modifiers changed the count. HasPendingRetreat
            // stays set only while it runs.
            if (retreats != numRetreats)
            {
                combat.HasPendingRetreat = true;

                // Timing window, see ModifierTiming.cs
                yield return PersistentGameObject.Instance.StartCoroutine(PhaseAttack.CoroutinePerformModifierTimingWindow(ModifierTiming.Retreat, combat));

                combat.HasPendingRetreat = false;
            }
        
            // For each retreat, perform logic based on the targeted hex
            if (retreats > 0)
            {
                int numRetreated = 0;
                bool canStartRetreat = CanStartRetreat(combat.Defender);
                // The path uses the modified count. It also fills isSupported, which the supported
                // or pinned choice reads later.
                List<AStarNode> retreatPath = GetRetreatPath(combat.Defender.CurrentHex, combat.Attacker.CurrentHex, retreats, combat.Attacker.UnitData.PlayerID, out isSupported);
                if (canStartRetreat) 
                {
                    // The path includes the start hex. For example, 3 entries means 2 hexes moved.
                    numRetreated = retreatPath.Count - 1;

                    // Move the defending unit first...again lots of edge cases.
                    // See lots of bullets named retreating unit in Google docs
                    if (numRetreated > 0)
                    {
                        // The camera framing is started without waiting, so it runs alongside the
                        // move.
                        PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineFrameCombat(combat.Attacker.transform.position, retreatPath[numRetreated].transform.position, 1.5f));
                        if (GameUIManager.Instance.CombatArea.gameObject.activeInHierarchy)
                        {
                            GameUIManager.Instance.CombatArea.OrientResults(combat, combat.Attacker.transform, retreatPath[numRetreated].transform);
                        }

                        // Play special sound if the defending unit with the hook rectreat gets to retreat this turn
                        AudioController.Play(combat.Defender.UnitSounds.HookRetreat);

                        PlayerController player = GameController.Instance.GetPlayerForID(combat.Defender.UnitData.PlayerID);
                        if (player != null && !combat.Defender.UnitData.IsNPC)
                        {
                            player.PlayerHadUnitRetreatThisRound = true;
                        }

                        yield return PersistentGameObject.Instance.StartCoroutine(combat.Defender.CoroutineMoveUnit(retreatPath));
                    }
                }

                // Update the number of retreats that we have left in the sequence.
                retreats -= numRetreated;
                // Retreats the move could not cover are resolved here. For example, 3 retreats
                // with 1 hex moved leaves 2.
                if (retreats > 0)
                {
                    // "Supported"
                    if (isSupported)
                    {
                        AudioController.Play(SoundHookID.Effect_Supported);
                        EffectBase effect = EffectFactory.Create(EffectType.RetreatSupported, combat.Defender.transform.position, GameController.Instance.GetPlayerForID(combat.Defender.UnitData.PlayerID).Data.Faction);
                        yield return PersistentGameObject.Instance.StartCoroutine(EffectBase.CoroutineWaitForEffectCompletion(effect));

                    } // "Pinned"
                    else
                    {
                        AudioController.Play(SoundHookID.Effect_Pinned);
                        EffectFactory.Create(EffectType.RetreatPinned, combat.Defender.transform.position, GameController.Instance.GetPlayerForID(combat.Defender.UnitData.PlayerID).Data.Faction);

                        // Pinned damage equals the leftover retreats, passed as a negative count.
                        // For example, 2 left passes -2.
                        yield return PersistentGameObject.Instance.StartCoroutine(DamageLogic.CoroutineCombatDamageSequence(-retreats, combat));
                    }
                }
            }
        }
    }

    // -------------------------------------
    // Utility
    // -------------------------------------

    private static bool CanStartRetreat(UnitController unit)
    {
        if (unit == null)
        {
            return false;
        }

        // Null entries are skipped. Any single defensive modifier is enough to block the retreat.
        ModifierCombatNoRetreatMovement[] noRetreatMovementModifiers = unit.GetModifiersFast<ModifierCombatNoRetreatMovement>();
        for(int i = 0; i < noRetreatMovementModifiers.Length; ++i)
        {
            if(noRetreatMovementModifiers[i] != null && noRetreatMovementModifiers[i].IsDefensive())
            {
                return false;
            }
        }
        return true;
    }

    private static bool CanRetreatToHex(UnitController unit, HexController targetHex)
    {
        if(unit == null || targetHex == null)
        {
            return false;
        }
        return targetHex.CanUnitOccupy(unit);
    }

    private static bool IsTowardPlayerEdge(int fromY, int toY, byte playerId)
    {
        return playerId == (byte)0 ? toY < fromY : toY > fromY;
    }

    // This is important for units that have directional retreat.  This determines the (deltaX, deltaY) for this combat.
    public static void GetHexDelta(HexController defenderHex, HexController attackerHex, out int deltaX, out int deltaY, int attackingPlayerId)
    {
        // Get the delta (defender - attacker)
        deltaX = defenderHex.Data.CoordinateX - attackerHex.Data.CoordinateX;
        deltaY = defenderHex.Data.CoordinateZ - attackerHex.Data.CoordinateZ;

        // Only do this if the DeltaX and DeltaZ are not both 0
        if (deltaX == 0 && deltaY == 0)
        {
            return;
        }

        // When the unit is attacked directly up or down and the defending unit is not on a retreat edge hex, we need to take a look 
        // at the terrain to try to determine which way LOS is blocked.  It does not really matter direction the unit is going since
        // we only care about this in the "sideways" retreat case...
        if (deltaX == 0)
        {
            // A straight vertical attack has no sideways component, so LOS picks one. After this
            // deltaX is never 0.
            deltaX = GetDeltaForVerticalAttack(attackerHex, defenderHex, attackingPlayerId);
        }
        
        // Normalize the slope for edge cases and special retreat moves.
        float slope = Mathf.Abs((float)deltaX / (float)deltaY);

        // Exactly 1:3 maps to a diagonal step whose signs follow deltaX and deltaY. For example,
        // (-3, 1) becomes (-1, 1).
        if(Mathf.Abs(slope - RetreatLogic.kEdgeCaseSlope) < 0.001f)
        {
            // 1:3
            if(deltaY < 0)
            {
                if(deltaX > 0)
                {
                    GetEdgeCaseRetreatDirection(out deltaX, out deltaY);
                    deltaY = deltaY * -1;
                }
                else
                {
                    GetEdgeCaseRetreatDirection(out deltaX, out deltaY);
                    deltaX = deltaX * -1;
                    deltaY = deltaY * -1;
                }
            }

            // 3:1
            if(deltaY > 0)
            {
                if(deltaX > 0)
                {
                    GetEdgeCaseRetreatDirection(out deltaX, out deltaY);
                }
                else
                {
                    GetEdgeCaseRetreatDirection(out deltaX, out deltaY);
                    deltaX = deltaX * -1;
                }
            }
        }
        else if(slope > RetreatLogic.kEdgeCaseSlope)
        {
            // If slope > 3 --> delta y = 0;
            deltaY = 0;
        }

        // Examples: (2, -2) has slope 1 and becomes (1, -1). (4, 1) has slope 4 and becomes (1,
        // 0), then (2, 0) below.
        deltaX = Mathf.Clamp(deltaX, -1, 1);
        deltaY = Mathf.Clamp(deltaY, -1, 1);

        // NOTE THAT THIS SHOULD BE LAST!!!  DO NOT CHANGE ANYTHING AFTER THIS LINE!!  IT IS IMPORTANT!!!!!!
        if(deltaY == 0)
        {
            // Move a whole hex.
            deltaX *= 2;
        }
    }

    private static int GetDeltaForVerticalAttack(HexController attackingHex, HexController defendingHex, int attackingPlayerId)
    {
        // See which direction LOS from the attackingHex to the targetHex got blocked/hit first...
        // Scalable solution...
        List<HexController> losHexes = null;
        LOSManager.Instance.IsLOSBlocked(attackingHex, defendingHex, LineOfSightFlags.None, out losHexes);

        // If LOS is not blocked, the retreat angle is determined by the player id.  Player 1 is 9:00 and player 2 is 3:00
        if (losHexes.Count == 0)
        {
            if(attackingPlayerId == 0)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
    
        // If LOS is blocked, the direction is determined by the first blocking hex's X coordinate relative to the attacking hex position.
        // If the blocking hex is less than the attacking hex position, RetreatDirection = -1 (9:00)
        // If the blocking hex is greater than the attacking hex position, RetreatDirection = 1 (3:00)
        int targetX = losHexes[0].Data.CoordinateX;
        // A first hex with the same X as the attacker goes to +1.
        return (targetX < attackingHex.Data.CoordinateX) ? -1 : 1;
    }

    // This chart identifies special retreat paths for cases where the defender needs to be retreated straight up or down.  
    // The secret case is where the defender is up one and over three spaces or down one and over three spaces. 
    // In all other cases, we retreat 1 space in the direction that the attacker was coming from
    private static void GetEdgeCaseRetreatDirection(out int x, out int y)
    {
        // Always (1, 1). Callers flip the signs to match the attack quadrant.
        x = 1;
        y = 1;
    }

    // Units which are "Assisted" become "Supported"
    private static bool IsHexSupporting(HexController hex, UnitController unit)
    {
        if(hex == null || unit == null || hex.Data.IsEmpty)
        {
            return false;
        }
        
        UnitController assistingUnit = hex.Data.CurrentUnit;

        if(assistingUnit == null)
        {
            return false;
        }

        // Support means only that the unit on the hex belongs to the same player. Its state is not
        // checked.
        return assistingUnit.UnitData.PlayerID == unit.UnitData.PlayerID;
    }
}
