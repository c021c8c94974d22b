using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// A singleton that manages hexes that should fail LOS, either because they
/// contain meshes that should block LOS, or things that require direct LOS
/// at the time.
/// </summary>
public class LOSManager
{
    #region Constants

    /// <summary>
    /// Compared against magnitudes only, so a slope of -3 also counts as 3.
    /// </summary>
    private const float kFuzzyEqualLimit        = 0.0001f; //< how close to each other do two floats have to be to be considered equal
	
	#endregion

    #region Members
    private static List<HexController>  s_allHexesSideA; //< Main LOS line plus side A of a bresenham based LOS
    private static List<HexController>  s_allHexesSideB; //< Main LOS line plus side B of a bresenham based LOS
    private static List<HexController>  s_blockingMainLOS; //< Blocking hexes on the main LOS line
    private static List<HexController>  s_blockingSideA; //< Blocking hexes on side A of a bresenham based LOS
    private static List<HexController>  s_blockingSideB; //< Blocking hexes on side B of a bresenham based LOS
    /// <summary>
    /// Holds no state of its own; all scratch data is static and shared by every caller.
    /// </summary>
    private static LOSManager           _instance;
    
    #endregion

    #region Constructors + Singleton Accessor

    private LOSManager()
    {
    }

    /// <summary>
    /// The lists are allocated once here and then reused by every query, so a query allocates no
    /// side lists.
    /// </summary>
    static LOSManager()
    {
        s_allHexesSideA = new List<HexController>(64);
        s_allHexesSideB = new List<HexController>(64);
        s_blockingMainLOS = new List<HexController>(16);
        s_blockingSideA = new List<HexController>(16);
        s_blockingSideB = new List<HexController>(16);
    }

    /// <summary>
    /// Created on first access.
    /// </summary>
    public static LOSManager Instance 
    {
        get 
        {
            if (_instance == null)
            {
                // create and init
                _instance = new LOSManager();
            }

            // just return the _instance
            return _instance;
        }
    }

    /// <summary>
    /// Clear all the scratch lists.
    /// </summary>
    public static void Shutdown()
    {
        if (s_allHexesSideA != null)
        {
            s_allHexesSideA.Clear();
        }

        if (s_allHexesSideB != null)
        {
            s_allHexesSideB.Clear();
        }

        if (s_blockingMainLOS != null)
        {
            s_blockingMainLOS.Clear();
        }

        if (s_blockingSideA != null)
        {
            s_blockingSideA.Clear();
        }

        if (s_blockingSideB != null)
        {
            s_blockingSideB.Clear();
        }
    }

    #endregion

    #region Public API

    /// <summary>
    /// Tests if there are any hexes blocking LOS without trying to return the list of blockers.
    /// </summary>
    /// <param name="startHex">Hex casting the ray.</param>
    /// <param name="endHex">Hex being targeted.</param>
    /// <returns>Whether blockers were found.</returns>
    public bool IsLOSBlocked(HexController startHex, HexController endHex)
    {
        // Blockers are discarded here; only the yes/no result is returned.
        List<HexController> dummy = null;
        LineOfSightFlags ignoreFlags = LineOfSightFlags.None;

        // The occupant of the start hex supplies the ignore flags; an empty start hex ignores
        // nothing.
        UnitController unit = (startHex != null) ? startHex.Data.CurrentUnit : null;
        if (unit != null)
        {
            ignoreFlags = unit.LineOfSightIgnoreFlags;
        }

        return IsLOSBlocked(startHex, endHex, ignoreFlags, out dummy);
    }

    /// <summary>
    /// Tests if there are any hexes blocking LOS.
    /// </summary>
    /// <param name="startHex">Hex casting the ray.</param>
    /// <param name="endHex">Hex being targeted.</param>
    /// <param name="ignoreFlags">Flags that can be ignored during blocking checks.</param>
    /// <param name="blockingHexes">List of hexes blocking line of fire (null if none).</param>
    /// <returns>Whether blockers were found.</returns>
    public bool IsLOSBlocked(HexController startHex, HexController endHex, LineOfSightFlags ignoreFlags, 
        out List<HexController> blockingHexes)
    {
        // Stays null on the early returns below; every other path hands back a list, possibly
        // empty.
        blockingHexes = null;

        // scratch data members
        s_allHexesSideA.Clear();
        // Both side lists must be empty before a path builder runs, because the builders only
        // append. The normal-slope builder never touches them, so for that path they stay empty
        // and only the main line can block.
        s_allHexesSideB.Clear();
        
        // hex being null means a non-map target
        // we cannot tell whether units are selectable i.e. on the map or part of the UI
        // so we treat LOS as clear if either hex is null
        if (startHex == null || endHex == null)
        {
            return false;
        }

        // calculate direction from startHex to endHex
        int dx = endHex.Data.CoordinateX - startHex.Data.CoordinateX;
        // Returning here means the two hexes are the same, so nothing lies between them.
        int dz =  endHex.Data.CoordinateZ - startHex.Data.CoordinateZ;
		
		// same hex LOS is always clear
		if (dx == 0 && dz == 0)
		{
			return false;
		}
		
		List<HexController> hexesInLos = null;        

        // handle vertical line
        if (dx == 0)
        {
            hexesInLos = GetHexesInVerticalLOS(startHex, endHex);
            return BlocksLOS(startHex, endHex, hexesInLos, ignoreFlags, ref blockingHexes);
        }

        // slope is always in terms of X/Z
        float slope = (float)dx / (float)dz;

        if (AreFuzzyEqual(slope, 3.0f))
        {
            // handle perfect 3:1 slope
            hexesInLos = GetHexesInPerfectSlope(startHex, endHex);
            return BlocksLOS(startHex, endHex, hexesInLos, ignoreFlags, ref blockingHexes);
        }
        else
        {
            // handle bresenham slope
            hexesInLos = GetHexesInNormalSlope(startHex, endHex);
            return BlocksLOS(startHex, endHex, hexesInLos, ignoreFlags, ref blockingHexes);
        }
    }

    /// <summary>
    /// Searches to see if any of the hexesInLos blocks LoS, taking into account flags.
    /// startHex and endHex are excluded from the search.
    /// Populates blocking hexes with any hexes found.
    /// </summary>
    private bool BlocksLOS(HexController startHex, HexController endHex, List<HexController> hexesInLOS,
        LineOfSightFlags ignoreFlags, ref List<HexController> blockingHexes)
    {
        // we need the blocking hexes list to exist
        if (blockingHexes == null)
        {
            blockingHexes = new List<HexController>();
        }

        // clear all the scratch lists
        s_blockingMainLOS.Clear();
        s_blockingSideA.Clear();
        s_blockingSideB.Clear();

        //
        // Stage 1 - scan all the lists and build a record of blockers.
        //

        // check blocking hexes on the main line
        foreach (HexController hexInLOS in hexesInLOS)
        {
            // Start and end are skipped so the caster and the target never block themselves. Side
            // hexes get no such exclusion.
            if (hexInLOS != startHex && hexInLOS != endHex && IsHexBlockingLoS(hexInLOS, ignoreFlags))
            {
                s_blockingMainLOS.Add(hexInLOS);
            }
        }

        // check blocking hexes on side A of a bresenham slope
        if (s_allHexesSideA != null)
        {
            foreach (HexController hexA in s_allHexesSideA)
            {
                if (IsHexBlockingLoS(hexA, ignoreFlags))
                {
                    s_blockingSideA.Add(hexA);
                }
            }
        }

        // check blocking hexes on side B of a bresenham slope
        if (s_allHexesSideB != null)
        {
            foreach (HexController hexB in s_allHexesSideB)
            {
                if (IsHexBlockingLoS(hexB, ignoreFlags))
                {
                    s_blockingSideB.Add(hexB);
                }
            }
        }

        //
        // Stage 2 - Determine if this is a blocked LOS or not and populate
        //           the blockedHexes list.
        //

        // A blocker on the main LOS line, or blockers on both sides, block the LOS
        bool blockedLOS = s_blockingMainLOS.Count > 0 || (s_blockingSideA.Count > 0 && s_blockingSideB.Count > 0);

        // Any hex on the main LOS line is always declared blocked
        foreach (HexController hex in s_blockingMainLOS)
        {
            blockingHexes.Add(hex);
        }

        // When both sides have blockers, add the aggregate list of blockers for each side.
        if (s_blockingSideA.Count > 0 && s_blockingSideB.Count > 0)
        {
            foreach (HexController hexA in s_blockingSideA)
            {
                blockingHexes.Add(hexA);
            }

            foreach (HexController hexB in s_blockingSideB)
            {
                blockingHexes.Add(hexB);
            }
        }
        
        return blockedLOS;
    }

    /// <summary>
    /// Test whether a given hex blocks a line of sight
    /// </summary>
    /// <param name="hex">Hex to test.</param>
    /// <param name="ignoreFlags">Flags that can be ignored when testing.</param>
    /// <returns>Whether the hex blocks the given line of sight.</returns>
    private static bool IsHexBlockingLoS(HexController hex, LineOfSightFlags ignoreFlags)
    {
        // the combination of hex blocking flags and ignore flags determines whether this hex
        // is blocking LoS
        if (hex == null)
        {
            return false;
        }

        // if no blocking flags at all, it's not blocking
        LineOfSightFlags hexBlocking = hex.GetBlockingFlags();
        // A hex with no flags blocks nothing, whatever the ignore flags are.
        if (hexBlocking == LineOfSightFlags.None)
        {
            return false;
        }

        // it is blocking unless one of its flags is ignored
        return ((hexBlocking & ignoreFlags) == 0);        
    }

    private static bool AreFuzzyEqual(float value1, float value2)
    {
        return Mathf.Abs(Mathf.Abs(value1) - Mathf.Abs(value2)) < kFuzzyEqualLimit;
    }

    /// <summary>
    /// Scans every candidate in the Z band between the two hexes. Returns only the hexes that the
    /// world-space line actually crosses: the centre lies on one side of the line and at least one
    /// corner lies on the other.
    /// </summary>
    private static List<HexController> GetHexesInNormalSlope(HexController startHex, HexController endHex)
    {
        List<HexController> hexesInLOS = new List<HexController>();

		int leftmostX = Mathf.Min(startHex.Data.CoordinateX, endHex.Data.CoordinateX);		
        int rightmostX = Mathf.Max(startHex.Data.CoordinateX, endHex.Data.CoordinateX);
        int yTop = Mathf.Min(startHex.Data.CoordinateZ, endHex.Data.CoordinateZ);
        int yBottom = Mathf.Max(startHex.Data.CoordinateZ, endHex.Data.CoordinateZ);		
		
		// Switch leftmostX to the exact hex on the X axis if needs be, depending on whether the Z lines already line up
        if ((yTop % 2 == 0) && (leftmostX % 2 != 0))
        {
            leftmostX++; 
        }
        else if ((yTop % 2 != 0) && (leftmostX % 2 == 0))
        {
            leftmostX++; 
        }

		// This is effectively just a Bresenham LOS
		
        HexController hexInLOS = null;
        bool isRight = true;
        for (int y = yTop; y <= yBottom; y++)
        {
            for (int x = leftmostX; x <= rightmostX; x += 2)            
            {
                // get the hex controller for hexInLOS 
                hexInLOS = HexBoard.GetHex(x, y);                
				
				// if it is a valid hex, add it to the explicit LOS hexes
				if (hexInLOS != null)
				{
					hexesInLOS.Add(hexInLOS);
				}
            }

            // Each row alternates shifting the start left and right by one to keep its parity in
            // step with the next row's Z. At X 0 it shifts right instead, so it never goes
            // negative.
            if (isRight && leftmostX > 0)
            {
                leftmostX -= 1;
                isRight = false;
            }
            else
            {
                leftmostX += 1;
                isRight = true;
            }
        }

        // Precalculate which hex is on the left ( either start or end )
        HexController leftHexInLine = ((endHex.Data.CoordinateX - startHex.Data.CoordinateX > 0) ? startHex : endHex);
        List<HexController> precalculatedBlockers = new List<HexController>();

        // pre-calculate the world space slope between start and end
        float masterSlope = GetWorldSlope(startHex.transform.localPosition, endHex.transform.localPosition);

        // for each hexInLOS, compare the hex's coordinates to the master slope to determine if it is 
        // above or below the line of sight
        float hexSlope;
        foreach (HexController hex in hexesInLOS)
        {
            // Calculate the slope between the leftmost point in the line and the hex being tested
            hexSlope = GetWorldSlope(leftHexInLine.transform.localPosition, hex.View.transform.localPosition);

            // skip hexes whose slope is opposite to the master slope, unless the hex slope is infinite
            // (both hexes on the same X coordinate)
            if (! float.IsInfinity(hexSlope) && ((masterSlope > 0 && hexSlope < 0) || (masterSlope < 0 && hexSlope > 0)))
            {
                continue;
            }

            // if we are above the master slope, but we are below from at least one of the faces
            bool isTop = IsAboveMasterSlope(leftHexInLine.transform.localPosition, hex.View.transform.localPosition, masterSlope);
            if (isTop)
            {
                if (  !IsAboveMasterSlope(leftHexInLine.transform.localPosition, hex.View.N, masterSlope)
					|| !IsAboveMasterSlope(leftHexInLine.transform.localPosition, hex.View.S, masterSlope)
					|| !IsAboveMasterSlope(leftHexInLine.transform.localPosition, hex.View.SW, masterSlope)
					|| !IsAboveMasterSlope(leftHexInLine.transform.localPosition, hex.View.SE, masterSlope)
					|| !IsAboveMasterSlope(leftHexInLine.transform.localPosition, hex.View.NW, masterSlope)
					|| !IsAboveMasterSlope(leftHexInLine.transform.localPosition, hex.View.NE, masterSlope)
                    )
                {
                    precalculatedBlockers.Add(hex);                                        
                }
            }
            else // if we are below the master slope, but above it from at least one of the faces
            {
                if (IsAboveMasterSlope(leftHexInLine.transform.localPosition, hex.View.N, masterSlope)
					|| IsAboveMasterSlope(leftHexInLine.transform.localPosition, hex.View.S, masterSlope)
				    || IsAboveMasterSlope(leftHexInLine.transform.localPosition, hex.View.SW, masterSlope)
				    || IsAboveMasterSlope(leftHexInLine.transform.localPosition, hex.View.SE, masterSlope)
				    || IsAboveMasterSlope(leftHexInLine.transform.localPosition, hex.View.NW, masterSlope)
				    || IsAboveMasterSlope(leftHexInLine.transform.localPosition, hex.View.NE, masterSlope)
                    )
                {
                    precalculatedBlockers.Add(hex);
                }
            }
        }
        return precalculatedBlockers;
    }

    /// <summary>
    /// Helpful debug function to show where all the hex points are.
    /// </summary>
    private static void DrawLinesToHexPoints(HexController start, HexController end)
    {
        // draw a series of red lines to the points to help visualize 
        Debug.DrawLine(start.transform.position, end.transform.TransformDirection(end.View.N), Color.red, float.MaxValue);
        Debug.DrawLine(start.transform.position, end.transform.TransformDirection(end.View.S), Color.red, float.MaxValue);
        Debug.DrawLine(start.transform.position, end.transform.TransformDirection(end.View.NW), Color.red, float.MaxValue);
        Debug.DrawLine(start.transform.position, end.transform.TransformDirection(end.View.NE), Color.red, float.MaxValue);
        Debug.DrawLine(start.transform.position, end.transform.TransformDirection(end.View.SW), Color.red, float.MaxValue);
        Debug.DrawLine(start.transform.position, end.transform.TransformDirection(end.View.SE), Color.red, float.MaxValue);
    }

    /// <summary>
    /// Get whether the slope from start to end is steeper (in world space) than the master slope, where start is the "origin" from which the slope begins
    /// </summary>
    /// <param name="start"> the starting point for the slope calculation</param>
    /// <param name="end"> the end point of the slope calculation</param>
    /// <param name="masterSlope"> the world space slope of the target line</param>
    /// <returns> whether or not the absolute slope from start to end is greater than the absolute masterSlope</returns>
    private static bool IsAboveMasterSlope(Vector3 start, Vector3 end, float masterSlope)
    {
        // Comparing magnitudes makes "above" mean steeper than the line, whichever way it tilts.
        float hexSlope = GetWorldSlope(start, end);
        
        return Mathf.Abs(hexSlope) > Mathf.Abs(masterSlope);
    }

    /// <summary>
    /// The Z change is divided by 1.5 times the X change. Example: from (0,_,0) to (2,_,3) gives 3
    /// / 3 = 1. An equal X gives an infinite result.
    /// </summary>
    private static float GetWorldSlope(Vector3 point1, Vector3 point2)
    {
        float slopeZ = point2.z - point1.z;
        float slopeX = 1.5f*(point2.x - point1.x);

        return slopeZ / slopeX;
    }

    /// <summary>
    /// Given the starting and ending hex, find a list of all the hexes in the perfect 3 to 1 line.
    /// </summary>
    /// <param name="startHex"> Start.</param>
    /// <param name="endHex"> End.</param>
    /// <returns> The list of hexes in the 3 to 1 slope.</returns>
    public static List<HexController> GetHexesInPerfectSlope(HexController startHex, HexController endHex)
    {
        // Walks in steps of X ±3, Z ±1. Example: from (0,0) to (6,2) the main line is (0,0),
        // (3,1), (6,2). Side A gets (1,1) and (4,2), and side B gets (2,0) and (5,1).
        List<HexController> hexesInLOS = new List<HexController>();

        HexController currentHexInLos = startHex;

        // calculate the direction of walking (X + or -)
        int deltaX =    (endHex.Data.CoordinateX - startHex.Data.CoordinateX > 0 ? 3 : -3);

        // direction of Z in terms of up or down
        int deltaZ = (endHex.Data.CoordinateZ - startHex.Data.CoordinateZ > 0 ? 1 : -1);

        HexController sideAHex = null;
        HexController sideBHex = null;

        // The walk stops on reaching the end hex or on stepping off the board. The end hex is
        // appended afterwards either way.
        while (currentHexInLos != endHex && currentHexInLos != null)
        {
            // add the current hex into the line of sight path
            hexesInLOS.Add(currentHexInLos);

            // add the side A hex
            sideAHex = HexBoard.GetHex(currentHexInLos.Data.CoordinateX + (deltaX / 3),
                currentHexInLos.Data.CoordinateZ + deltaZ);
            if (sideAHex != null)
            {
                s_allHexesSideA.Add(sideAHex); 
            }

            // add the side B hex
            sideBHex = HexBoard.GetHex(currentHexInLos.Data.CoordinateX + (deltaX > 0 ? 2 : -2),
                currentHexInLos.Data.CoordinateZ);
            if (sideBHex != null)
            {
                s_allHexesSideB.Add(sideBHex);
            }

            // now move Towards to the next fully traveled coordinate
            // X: +/- 3, Z: +/- 1
            currentHexInLos = HexBoard.GetHex(currentHexInLos.Data.CoordinateX + deltaX, 
                currentHexInLos.Data.CoordinateZ + deltaZ);
        }
        hexesInLOS.Add(endHex);
        return hexesInLOS;
    }

    /// <summary>
    /// Walks Z in steps of ±2 with sides at X ±1, one Z step ahead. Example: from (4,0) to (4,4)
    /// the main line is (4,0), (4,2), (4,4). Side A gets (3,1) and (3,3), and side B gets (5,1) and
    /// (5,3).
    /// </summary>
    private static List<HexController> GetHexesInVerticalLOS(HexController startHex, HexController endHex)
    {
        List<HexController> hexesInLOS = new List<HexController>();

        int deltaZ = (endHex.Data.CoordinateZ - startHex.Data.CoordinateZ > 0 ? 2 : -2); // direction of movement down Z in terms of up or down

        HexController currentHexInLos = startHex;
        HexController sideAHex = null;
        HexController sideBHex = null;

        while (currentHexInLos != endHex && currentHexInLos != null)
        {
            // add the current hex into the line of sight path
            hexesInLOS.Add(currentHexInLos);

            // add the side A hex
            sideAHex = HexBoard.GetHex(currentHexInLos.Data.CoordinateX - 1, currentHexInLos.Data.CoordinateZ + deltaZ / 2);
            if (sideAHex != null) s_allHexesSideA.Add(sideAHex);

            // add the side B hex
            sideBHex = HexBoard.GetHex(currentHexInLos.Data.CoordinateX + 1, currentHexInLos.Data.CoordinateZ + deltaZ / 2);
            if (sideBHex != null) s_allHexesSideB.Add(sideBHex);

            // now move Towards to the next fully traveled coordinate
            currentHexInLos = HexBoard.GetHex(currentHexInLos.Data.CoordinateX, currentHexInLos.Data.CoordinateZ + deltaZ);
        }
        hexesInLOS.Add(endHex);
        return hexesInLOS;
    }


    /// <summary>
    /// returns the sum of the X and Z coordinate distances from one hex to another.
    /// </summary>
    /// <param name="sourceHex"></param>
    /// <param name="hexToTest"></param>
    /// <returns></returns>
    private static int ManhattanDistanceFromHex(HexController sourceHex, HexController hexToTest)
    {
        // Example: from (2,5) to (5,1) this gives 3 + 4 = 7.
        return (Mathf.Abs(hexToTest.Data.CoordinateX - sourceHex.Data.CoordinateX) + Mathf.Abs(hexToTest.Data.CoordinateZ - sourceHex.Data.CoordinateZ));      
    }	
    #endregion
} //end LOSManager
