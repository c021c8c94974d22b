using UnityEngine;
using System.Collections.Generic;

public static class MovementLogic
{
    /// <summary>
    /// Returns null when the edge graph cannot be built. A craving unit searches one hex further,
    /// and a hex on that outer ring is kept only if an enemy stands next to it.
    /// </summary>
    public static HashSet<HexController> GetPotentialMoveHexesForUnit(UnitController unit, HexController sourceHex, int moveRadius)
    {        
        // If a unit has craving, we want to generate a map with one extra distance @ this step
        int extraDistance = moveRadius;
        
        if(FENVIBEXTools.HasComponent<ModifierCraving>(unit))
            extraDistance += 1;
        
        // Build the paths of hexes for this move operation
        var edgeGraph = BuildFullEdgeGraph(unit, sourceHex, extraDistance);
        
        if(edgeGraph == null)
            return null;
            
        // Analyze the resulting paths to determine destination tiles
        HashSet<HexController> fullDestinationSet = GetArrivableHexesWithinDistance(edgeGraph, unit, extraDistance);
        
        return fullDestinationSet;
    }
    
    /// <summary>
    /// The count includes the unit's own start hex, so more than one hex means at least one other
    /// hex within one step can be occupied.
    /// </summary>
    public static bool HasMove(UnitController unit)
    {
        var hexesInRadius = GetAllEnterableHexesInRadius(unit, unit.TurnStartHex, 1);
        
        return (hexesInRadius != null && hexesInRadius.Count > 1);
    }
    
    public static List<AStarNode> GetPathFromHexToHex(HexController start, HexController destination, HashSet<HexController> searchSpace, bool ignoreMovementRules)
    {
        HashSet<AStarNode> astarNodeSet = AStarManager.Instance.GetSetOfNodes(searchSpace);
        
        return AStarManager.Instance.Search(astarNodeSet, start.Node, destination.Node, ignoreMovementRules);
    }
    
    /*
        Pathfinds everything within n hexes.
        
        Since costs are WxH, finding 2 = 19 hexes, 3 = 37 hexes, 4 = 61 hexes
    */
    private static HashSet<HexController> GetAllEnterableHexesInRadius( UnitController unit, HexController sourceHex, int radius )
    {
        // A null unit or hex, or a negative radius, gives null, not an empty set.
        if( unit == null || sourceHex == null || radius < 0 )
            return null;
        
        
        // If a unit has craving, we want to generate a map with one extra distance
        int extraDistance = radius;
        
        if(FENVIBEXTools.HasComponent<ModifierCraving>(unit))
            extraDistance += 1;
            
        var searchSpace     = HexBoard.GetNeighborHexes(sourceHex, extraDistance, delegate(HexController hex)
                                                             {
                                                                return hex.CanUnitOccupy(unit);
                                                             });

        return searchSpace;
    }
    
    /// <summary>
    /// Units that ignore movement rules get an unfiltered search area so blocked hexes can still be
    /// passed through; other units are limited to hexes they can occupy. The result maps each
    /// reachable hex to its path distance.
    /// </summary>
    private static Dictionary<HexController, int> BuildFullEdgeGraph(UnitController unit, HexController sourceHex, int moveRadius)
    {
        HashSet<HexController> searchSpace = null;
        
        // If we can move through spaces, the search region is larger obviously.
        // Don't blocktest during extraction, need dist 3 free hexes to hit dist 3 blocked hexes
        if(unit.CanIgnoreMovementRules())
        {
            searchSpace = HexBoard.GetNeighborHexes(sourceHex, moveRadius, null);
        }
        else
        {
            searchSpace = HexBoard.GetNeighborHexes(sourceHex, moveRadius, delegate(HexController hex)
                                                    {
                                                        return (hex != null && hex.CanUnitOccupy(unit));
                                                    });
        }
        
        return AStarManager.Instance.BuildReachableDistanceMap(sourceHex, searchSpace, unit);
    }
    
    // Based on path graphs, see if they actually are paths, and fire of anything we need to
    private static HashSet<HexController> GetArrivableHexesWithinDistance(Dictionary<HexController, int> edgeGraph, UnitController unit, int maxMovementDistance)
    {
        if( edgeGraph == null || unit == null || maxMovementDistance < 0 )
            return null;
        
        // We want to return the list of hexes, but we also compute statistics along the way
        HashSet<HexController> possibleTilesToMoveTo    = new HashSet<HexController>(); // The list of hexes we can move to
        List<HexController> fringeHexes                 = null;                         // For craving, hexes on the boundary
        
        // Unit state logic
        int playerID                    = unit.UnitData.PlayerID;
        bool hasCraving                 = FENVIBEXTools.HasComponent<ModifierCraving>(unit);

        // Init Craving holding vars
        if( hasCraving )
            fringeHexes                 = new List<HexController>(6);

        // Every hex within range that the unit can occupy is kept, except hexes at exactly the
        // maximum distance for a craving unit, which need an adjacent unit from another player.
        foreach(var kvPair in edgeGraph)
        {
            int distance = kvPair.Value;
            
            if( distance <= maxMovementDistance )
            {                            
                // Skip occupied hexes, which handles the joint membership case implicity
                if(!kvPair.Key.CanUnitOccupy(unit))
                    continue;
                
                // see if we are in craving state and on the fringe of our move
                if( hasCraving && distance == maxMovementDistance )
                {
                    // clear the working list for marking these hexes
                    fringeHexes.Clear();
                    
                    // Build a new list of the hexes on the fringe
                    HexBoard.AddNeighborHexes(kvPair.Key, 1, fringeHexes, (hex) => hex != kvPair.Key);
                    
                    foreach( HexController fringeHex in fringeHexes )
                    {
                        // Only hexes holding a unit from another player count, and one such
                        // neighbour is enough.
                        if(!fringeHex.Data.IsEmpty && fringeHex.Data.CurrentUnit.UnitData.PlayerID != playerID)
                        {
                            possibleTilesToMoveTo.Add(kvPair.Key);
                            break;
                        }
                    }
                }
                else
                {
                    // Finally, add the hex since its still in movement range
                    possibleTilesToMoveTo.Add(kvPair.Key);
                }
            }
        }
        return possibleTilesToMoveTo;
    }
}
