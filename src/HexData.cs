/*
 * Stores a hex's grid coordinates and current occupant, reports occupant changes through
 * CurrentUnitChanged, and writes the coordinates to XML.
 */
using UnityEngine;
using System.Xml.Linq;

public class HexData : MonoBehaviour {
    public static string kTag = "HexTile";

    public delegate void UnitChangedDelegate(UnitController previousUnit, UnitController newUnit);

    [SerializedData("X")]
    [SerializeField]
    private int _x;

    [SerializedData("Z")]
    [SerializeField]
    private int _z;

    [SerializeField]
    private UnitController _currentUnit;

    public UnitChangedDelegate CurrentUnitChanged;

	public UnitController CurrentUnit{
		get { return _currentUnit; }
        // Assigning the same unit does nothing. Otherwise the previous and new unit are passed to
        // the delegate, which is invoked without a null check, so it needs a subscriber.
        set {
            if (value == _currentUnit)
                return;

            UnitController prevUnit = _currentUnit;
            _currentUnit = value;

            CurrentUnitChanged(prevUnit, value);
		}
	}

    public int CoordinateX
    {
        get { return _x; }
    }

    public int CoordinateZ
    {
        get { return _z; }
    }

    public bool IsEmpty
    {
        get { return CurrentUnit == null; }
    }

	/// <summary>
	/// Packs the low byte of each coordinate: (3, 5) gives 3 × 256 + 5 = 773, and coordinates 256
	/// apart share a hash.
	/// </summary>
	public override int GetHashCode() {
		return ((byte)_x << 8 | (byte)_z).GetHashCode();
	}

    public float GetHexScore()
    {
        float score = 0.0f;
        return score;
    }

	public XElement Serialize(){
        XElement element = new XElement("Data");
        element.Add(new XElement("X", _x));
        element.Add(new XElement("Z", _z));

		return element;
	}

    /// <summary>
    /// Changes coordinates without raising any event.
    /// </summary>
    public void SetCoordinates(int newX, int newZ)
    {
        _x = newX;
        _z = newZ;
    }
}
