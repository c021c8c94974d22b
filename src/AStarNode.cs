/*
 * Exposes a hex's grid coordinates as pathfinding X and Y, with Y read from CoordinateZ, and takes
 * its hash from the HexData component on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(HexData))]
public class AStarNode : MonoBehaviour
{
    #region Variables

    private HexData _hexData;

    #endregion

    #region Properties

    public int X { get { return _hexData.CoordinateX; } }
    public int Y { get { return _hexData.CoordinateZ; } }

    #endregion

    #region MonoBehaviour functions

    private void Awake()
    {
        // Cached once in Awake, so X, Y and GetHashCode depend on Awake having run.
        _hexData = GetComponent<HexData>();
    }

    #endregion

    #region public methods

    public override int GetHashCode()
    {
        return _hexData.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("[AStarNode: X={0}, Y={1}]", X, Y);
    }

    #endregion
}
