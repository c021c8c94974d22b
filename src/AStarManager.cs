/*
 * Finds paths and distances on the hex board in two ways. Search is an A* query between two
 * AStarNodes inside a caller-given node set, using per-tile cost arrays owned by the lazily
 * created singleton. BuildReachableDistanceMap and BuildPureDistanceMap run Dijkstra-style floods
 * with a step cost of 1 from a start hex. The reachable variant works over a caller-given set of
 * enterable hexes, and the pure variant works over the whole board minus water. Static collections
 * are reused across calls, so Cleanup and Shutdown empty them, and Shutdown also drops the
 * singleton so the next Instance access rebuilds it.
 */
using UnityEngine;
using System.Collections.Generic;

public class AStarManager {
    /// <summary>
    /// Per-tile g and f costs for Search, indexed by HexBoard.GetNetIndex1D. They are sized once
    /// from HexBoard.NumberOfTiles when the instance is built, so a board of a different size needs
    /// Shutdown before the next Instance access.
    /// </summary>
    private float[] _gCost;
    private float[] _fCost;
    private const float kDefaultEdgeWeight = 1f;
    private const float kDefaultOccupiedEdgeWeight = 6f;
    /// <summary>
    /// Working state for BuildReachableDistanceMap, shared by every call. The dictionary it returns
    /// is this same object, so a later call or Cleanup clears what an earlier caller holds.
    /// </summary>
    private static Dictionary<HexController, int> s_distanceDictionary = 
        new Dictionary<HexController, int>(128, new HexEqualityComparer());
    private static Dictionary<HexController, HexController> s_prevDictionary =
        new Dictionary<HexController, HexController>(128);
    private static Heap<HexController> s_priorityQueue =
        new Heap<HexController>(128, DefaultDistanceComparer);
    private static List<HexController> s_surroundingHexes =
        new List<HexController>(6);
    private static HashSet<HexController> s_setWaterHexes =
        new HashSet<HexController>();
    /// <summary>
    /// Refilled at the start of each Search so that CostBetweenNodes can see which nodes carry a
    /// TerrainSwarm.
    /// </summary>
    private static HashSet<AStarNode> s_setSwarmNodes =
        new HashSet<AStarNode>();

    private static AStarManager _instance;
    // ================ //
    private AStarManager() {
        _gCost = new float[HexBoard.NumberOfTiles];
        _fCost = new float[HexBoard.NumberOfTiles];
    }

    /// <summary>
    /// Treats two hexes as equal whenever their hash codes match, and compares nothing else.
    /// </summary>
    private class HexEqualityComparer : EqualityComparer<HexController> {
        public override bool Equals(HexController hex1, HexController hex2) {
            return hex1.GetHashCode() == hex2.GetHashCode();
        }

        public override int GetHashCode(HexController obj) {
            return obj.GetHashCode();
        }
    }

    public static AStarManager Instance {
        get {
            if(_instance == null) {
                _instance = new AStarManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Unlike Cleanup, this also drops the cost arrays and the singleton itself.
    /// </summary>
    public static void Shutdown() {
        if(_instance != null) {
            _instance._gCost = null;
            _instance._fCost = null;
            _instance = null;
        }
        s_distanceDictionary.Clear();
        s_prevDictionary.Clear();
        s_priorityQueue.Clear();
        s_surroundingHexes.Clear();
        s_setWaterHexes.Clear();
        s_setSwarmNodes.Clear();
    }

    /// <summary>
    /// Empties the shared static collections but keeps the instance and its cost arrays.
    /// </summary>
    public void Cleanup() {
        s_distanceDictionary.Clear();
        s_prevDictionary.Clear();
        s_priorityQueue.Clear();
        s_surroundingHexes.Clear();
        s_setWaterHexes.Clear();
        s_setSwarmNodes.Clear();
    }

    /// <summary>
    /// Returns null for a null input and skips null hexes.
    /// </summary>
    public HashSet<AStarNode> GetSetOfNodes(IEnumerable<HexController> hexes) {
        HashSet<AStarNode> setNodes = new HashSet<AStarNode>();

        if(hexes == null) {
            return null;
        }

        foreach(HexController hex in hexes) {
            if(hex != null) {
                setNodes.Add(hex.Node);
            }
        }
        return setNodes;
    }

    /// <summary>
    /// Returns null unless the goal is in availableNodes. The origin does not have to be in the
    /// set, but every neighbour explored does. If the goal is never popped, the path ends at the
    /// visited node nearest the goal instead.
    /// </summary>
    public List<AStarNode> Search(HashSet<AStarNode> availableNodes, AStarNode origin, AStarNode goal, bool forceEvenWeights = false) {
        if(availableNodes == null || origin == null || goal == null || !availableNodes.Contains(goal)) {
            return null;
        }

        HashSet<AStarNode> setVisited = new HashSet<AStarNode>();

        s_setSwarmNodes.Clear();
        foreach(AStarNode node in availableNodes) {
            if(FENVIBEXTools.HasComponent<TerrainSwarm>(node)) {
                s_setSwarmNodes.Add(node);
            }
        }

        Dictionary<AStarNode, AStarNode> cameFrom = new Dictionary<AStarNode, AStarNode>();
        // Both arrays are reset over the whole board on every call, because they are shared across
        // searches.
        InitializeCostArray(_gCost, float.MaxValue);
        InitializeCostArray(_fCost, float.MaxValue);

        // The comparer measures node2's f-cost against node1's, the reverse of the usual order,
        // and it orders a null below any node.
        Heap<AStarNode> openSet = new Heap<AStarNode>(availableNodes.Count, (AStarNode node1, AStarNode node2) => {
            if(node1 == null && node2 == null) return 0;
            else if(node1 == null && node2 != null) return -1;
            else if(node1 != null && node2 == null) return 1;
            else return _fCost[HexBoard.GetNetIndex1D(node2.X, node2.Y)].CompareTo(_fCost[HexBoard.GetNetIndex1D(node1.X, node1.Y)]);
        });


        int netIndex = HexBoard.GetNetIndex1D(origin.X, origin.Y);
        _gCost[netIndex] = 0f;
        _fCost[netIndex] = _gCost[netIndex] + Heuristic(origin, goal);
        openSet.Add(origin);

        while(openSet.Count != 0) {
            AStarNode current = openSet.Pop();

            if(current == goal) {
                return ReconstructPath(cameFrom, goal);
            }

            setVisited.Add(current);
            netIndex = HexBoard.GetNetIndex1D(current.X, current.Y);

            System.Collections.IEnumerable neighbors = GetNeighborNodes(current);

            foreach(AStarNode neighbor in neighbors) {
                if(!availableNodes.Contains(neighbor)) continue;

                int netNeighborIndex = HexBoard.GetNetIndex1D(neighbor.X, neighbor.Y);
                float costToNeighbor = _gCost[netIndex] + CostBetweenNodes(current, neighbor, forceEvenWeights);

                // A visited neighbour is skipped only when its stored cost is strictly lower. With
                // an equal or higher cost it falls through, and because it is not in the open set
                // it gets re-added.
                if(setVisited.Contains(neighbor) && _gCost[netNeighborIndex] < costToNeighbor) {
                    continue;
                }

                bool neighborOpenSet = openSet.Contains(neighbor);
                if(!neighborOpenSet || costToNeighbor < _gCost[netNeighborIndex]) {
                    // The origin never gets an entry here, which is what ends the walk back in
                    // ReconstructPath.
                    if(!cameFrom.ContainsKey(neighbor)) {
                        cameFrom.Add(neighbor, current);
                    }
                    else {
                        cameFrom[neighbor] = current;
                    }
                    _gCost[netNeighborIndex] = costToNeighbor;
                    _fCost[netNeighborIndex] = _gCost[netNeighborIndex] + Heuristic(neighbor, goal);
                    if(!neighborOpenSet) {
                        openSet.Add(neighbor);
                    }
                    else {
                        openSet.UpdateKey(neighbor);
                    }
                }
            }
        }

        // Scores each visited node by its heuristic distance to the goal,
        // and keeps the smallest. The origin is always visited, so closest is always set.
        float bestDistance = float.MaxValue;
        float currentDist = 0f;
        AStarNode closest = origin;
        foreach(AStarNode node in setVisited) {
            currentDist = Heuristic(node, goal);
            if(currentDist < bestDistance) {
                bestDistance = currentDist;
                closest = node;
            }
        }

        return ReconstructPath(cameFrom, closest);
    }

    /// <summary>
    /// Follows the predecessor links back from endNode until it reaches a node that has none, then
    /// reverses the list so it runs origin-first. For example, with links C→B and B→A, the walk
    /// from C builds [C,B,A] and returns [A,B,C]. If endNode is the origin, the result is just
    /// [origin].
    /// </summary>
    private static List<AStarNode> ReconstructPath(Dictionary<AStarNode,AStarNode> cameFrom, AStarNode endNode) {
        if(endNode == null) {
            return null;
        }

        List<AStarNode> path = new List<AStarNode>();
        AStarNode currentNode = endNode;
        path.Add(currentNode);

        while(cameFrom.ContainsKey(currentNode)) {
            currentNode = cameFrom[currentNode];
            path.Add(currentNode);
        }
        path.Reverse();
        return path;
    }

    // Helpers
    private static float CostBetweenNodes(AStarNode start, AStarNode end, bool forceEvenWeights) {
        // The end hex is only checked for existence. The weight itself depends on the start hex.
        HexController endHex = end.GetComponent<HexController>();
        if(endHex == null) {
            DebugBehaviour.LogError("Unable to find HexController on node");
            return float.MaxValue;
        }

        // With even weights, a step costs 1 unless it leaves a swarm node, in which case the
        // normal occupied check still applies.
        if(forceEvenWeights && !s_setSwarmNodes.Contains(start)) {
            return kDefaultEdgeWeight;
        }

        HexController startHex = start.GetComponent<HexController>();
        // Leaving a hex that stops movement costs 6 instead of 1. For example, on a path A→B→C
        // where B is occupied, g(C) is 1+6=7.
        if(startHex.StopsMovement()) {
            return kDefaultOccupiedEdgeWeight;
        }
        else {
            return kDefaultEdgeWeight;
        }
    }

    /// <summary>
    /// The six neighbours are in doubled-width coordinates: (+1,+1), (+2,0), (+1,−1), (−1,−1),
    /// (−2,0) and (−1,+1). Because this is an iterator, the board lookups happen only as the
    /// caller's foreach advances, and off-board positions are skipped.
    /// </summary>
    private System.Collections.IEnumerable GetNeighborNodes(AStarNode center) {
        AStarNode node = null;
        // 0, 1, 2, 3, 4, 5
        node = GetAStarNode(center.X + 1, center.Y + 1);
        if(IsValidNode(node)) yield return node;

        node = GetAStarNode(center.X + 2, center.Y + 0);
        if(IsValidNode(node)) yield return node;

        node = GetAStarNode(center.X + 1, center.Y - 1);
        if(IsValidNode(node)) yield return node;

        node = GetAStarNode(center.X - 1, center.Y - 1); 
        if(IsValidNode(node)) yield return node;

        node = GetAStarNode(center.X - 2, center.Y + 0); 
        if(IsValidNode(node)) yield return node;

        node = GetAStarNode(center.X - 1, center.Y + 1);
        if(IsValidNode(node)) yield return node;
    }

    private AStarNode GetAStarNode(int x, int y) {
        HexController hex = HexBoard.GetHex(x, y);
        if(hex == null) {
            return null;
        }
        else {
            return hex.Node;
        }
    }

    /// <summary>
    /// Hex distance computed by HexHelper from the raw node coordinates.
    /// </summary>
    private static float Heuristic(AStarNode start, AStarNode goal) {
        return HexHelper.DistanceBetweenCoordinates(start.X, start.Y, goal.X, goal.Y);
    }

    private void InitializeCostArray(float[] array, float defaultValue) {
        if(array == null) {
            return;
        }

        for(int i = 0; i < array.Length; i++) {
            array[i] = defaultValue;
        }
    }

    private static bool IsValidNode(AStarNode node) {
        if(node == null) return false;
        else return true;
    }

    /// <summary>
    /// Reads s_distanceDictionary, so it throws if either hex has no entry there.
    /// </summary>
    private static int DefaultDistanceComparer(HexController hex1, HexController hex2) {
        if(hex1 == null && hex2 != null) {
            return -1;
        }
        else if(hex1 != null && hex2 == null) {
            return 1;
        }
        else if(hex1 == null && hex2 == null) {
            return 0;
        }
        else return s_distanceDictionary[hex2].CompareTo(s_distanceDictionary[hex1]);
    }

    /// <summary>
    /// enterableHexes is not null-checked. Each hex in it starts at int.MaxValue and the start hex
    /// at 0. The start hex is added even when it is not enterable.
    /// </summary>
    public Dictionary<HexController, int> BuildReachableDistanceMap(HexController startHex, HashSet<HexController> enterableHexes, UnitController unit) {
        if(startHex == null || unit == null) {
            return null;
        }

        s_distanceDictionary.Clear();
        s_prevDictionary.Clear();
        s_priorityQueue.Clear();

        foreach(HexController tile in enterableHexes) {
            s_distanceDictionary.Add(tile, (tile == startHex) ? 0 : int.MaxValue);
            s_prevDictionary.Add(tile, null);
            s_priorityQueue.Add(tile);
        }

        if(!s_distanceDictionary.ContainsKey(startHex)) {
            s_distanceDictionary.Add(startHex, 0);
            s_prevDictionary.Add(startHex, null);
            s_priorityQueue.Add(startHex);
        }

        // With a step cost of 1, distances count hex steps. For example, the start is 0, its
        // neighbours are 1, and theirs are 2.
        while(s_priorityQueue.Count != 0) {
            HexController smallestReachableHex = s_priorityQueue.Pop();

            if(smallestReachableHex == null) {
                break;
            }

            // A hex that stops the unit still receives a distance as a destination, but it is
            // never expanded from. The start hex is exempt so the unit can leave the hex it stands
            // on.
            if(smallestReachableHex != startHex) {
                if(smallestReachableHex.StopsMovement(unit)) {
                    continue;
                }
            }

            int currentDist = s_distanceDictionary[smallestReachableHex];
            // Once a popped hex has no finite distance, the flood stops. Hexes never reached keep
            // int.MaxValue in the returned map.
            if(currentDist == int.MaxValue) {
                break;
            }

            s_surroundingHexes.Clear();
            HexBoard.AddNeighborHexes(smallestReachableHex, 1, s_surroundingHexes, (hex) => {
                return (hex != smallestReachableHex);
            });

            foreach(HexController hex in s_surroundingHexes) {
                // A neighbour outside the enterable set never gets a distance. This also
                // guarantees that the dictionary lookup below finds an entry.
                if(!enterableHexes.Contains(hex)) {
                    continue;
                }

                int updatedDist = currentDist + 1;
                if(s_distanceDictionary[hex] == int.MaxValue || updatedDist < s_distanceDictionary[hex]) {
                    s_distanceDictionary[hex] = updatedDist;
                    s_prevDictionary[hex] = smallestReachableHex;
                    s_priorityQueue.UpdateKey(hex);
                }
            }
        }

        return s_distanceDictionary;
    }

    /// <summary>
    /// Builds new local collections on each call, but it reuses the static water set and neighbour
    /// list. It also overwrites each hex's DebugIndex with its flat board index, which serves as
    /// the index into distDictNew.
    /// </summary>
    public static Dictionary<HexController, int> BuildPureDistanceMap(HexController startHex) {
        if(startHex == null) {
            return null;
        }

        Dictionary<HexController, int> returnMap = new Dictionary<HexController, int>();
        int[] distDictNew = new int[HexBoard.Height * HexBoard.Width];

        Dictionary<HexController, HexController> prevDict = new Dictionary<HexController, HexController>();

        Heap<HexController> queue = new Heap<HexController>((hex1, hex2) => {
            if(hex1 == null && hex2 != null) {
                return -1;
            }
            else if(hex1 != null && hex2 == null) {
                return 1;
            }
            else if(hex1 == null && hex2 == null) {
                return 0;
            }
            else return distDictNew[hex2.DebugIndex].CompareTo(distDictNew[hex1.DebugIndex]);
        });

        s_setWaterHexes.Clear();

        // Every non-null hex is queued up front at distance int.MaxValue, except the start hex at
        // 0. Water hexes are recorded so they are never entered.
        foreach(HexController hex in HexBoard.GetAllHexes()) {
            if(hex != null) {
                hex.DebugIndex = HexBoard.GetNetIndex1D(hex.Data.CoordinateX, hex.Data.CoordinateZ);
                distDictNew[hex.DebugIndex] = (hex == startHex) ? 0 : int.MaxValue;
                prevDict.Add(hex, null);
                queue.Add(hex);

                if(FENVIBEXTools.HasComponent<TerrainWater>(hex)) {
                    s_setWaterHexes.Add(hex);
                }
            }
        }

        while(queue.Count != 0) {

            HexController smallestReachableHex = queue.Pop();

            if(smallestReachableHex == null) {
                break;
            }

            int currentDist = distDictNew[smallestReachableHex.DebugIndex];
            if(currentDist == int.MaxValue) {
                break;
            }

            s_surroundingHexes.Clear();
            HexBoard.AddNeighborHexes(smallestReachableHex, 1, s_surroundingHexes, (hex) => {
                // No nulls, no backtracking
                return ((hex != null) && (hex != smallestReachableHex));
            });

            foreach(HexController hex in s_surroundingHexes) {
                // A water neighbour is never given a distance, so in the result water is never
                // reached. The exception is the start hex itself, which can be water and still
                // expands.
                if(s_setWaterHexes.Contains(hex)) {
                    continue;
                }

                int updatedDist = currentDist + 1;
                if(distDictNew[hex.DebugIndex] == int.MaxValue || updatedDist < distDictNew[hex.DebugIndex]) {
                    distDictNew[hex.DebugIndex] = updatedDist;
                    prevDict[hex] = smallestReachableHex;
                    queue.UpdateKey(hex);
                }
            }
        }

        // Maps flat indices back to hexes and keeps only those with a finite distance, so
        // unreachable hexes are absent rather than marked int.MaxValue.
        HexController dictHex = null;
        for(int i = 0; i < distDictNew.Length; i++) {
            if(distDictNew[i] != int.MaxValue) {
                dictHex = HexBoard.GetHex(i);
                if(dictHex != null) {
                    returnMap.Add(dictHex, distDictNew[i]);
                }
            }
        }

        return returnMap;
    }
}
