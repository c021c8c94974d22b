/*
 * Ties one hex's data, view and pathfinding node together and answers movement and line-of-sight
 * questions from the terrain components on the hex. Occupant changes raised by HexData are relayed
 * as UnitEnter and UnitExit, and modifier changes as ModifiersChanged. XML holds only the
 * coordinates, and deserializing looks up the hex through HexBoard instead of creating one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;
using System;
using System.Collections;

[RequireComponent(typeof(HexView))]
[RequireComponent(typeof(HexData))]
[RequireComponent(typeof(AStarNode))]
public class HexController : MonoBehaviour, IModifierTarget {
	[SerializeField]
	private HexView _view;

    [SerializedData("Data")]
    [SerializeField]
    private HexData _data;

    [SerializeField]
    private AStarNode _node;
	/// <summary>
	/// Starting with an empty handler lets the code raise ModifiersChanged without a null check.
	/// </summary>
	public event Action<IModifierTarget> ModifiersChanged = (a) => { return; };

    public event Action<UnitController> UnitEnter;
    public event Action<UnitController> UnitExit;

    public int DebugIndex = -1;

	public HexView View{
		get { return _view; }
	}
	
    public HexData Data
    {
		get { return _data; }
	}

    public AStarNode Node
    {
        get { return _node; }
    }

	/// <summary>
	/// Subscribing here relays occupant changes made after this hex wakes to UnitEnter and
	/// UnitExit.
	/// </summary>
	void Awake(){
		_data.CurrentUnitChanged += OnUnitChanged;
	}

	/// <summary>
	/// Hashing through HexData ties the hash to the coordinates.
	/// </summary>
	public override int GetHashCode() {
		return _data.GetHashCode();
	}

	/// <summary>
	/// Needs entry plus an empty hex, or one already held by this same unit, so a unit can stay
	/// where it is.
	/// </summary>
	public bool CanUnitOccupy(UnitController unit) {
        bool canEnter = CanUnitEnter(unit);

        if (!canEnter)
            return false;

        // If a unit is already moving towards this hex, the false'ify this.
        if(!Data.IsEmpty && Data.CurrentUnit != unit)
            return false;

        return true;
	}

    /// <summary>
    /// No unit or a TerrainInvalid refuses even flying units. Flying units skip all other terrain
    /// checks. Otherwise any terrain whose CanEnter is false refuses, and massive units are also
    /// refused by buildings.
    /// </summary>
    public bool CanUnitEnter(UnitController unit)
    {
        // NOTE: Currently considered to not be a valid hex when no unit is passed
        if (unit == null)
            return false;

        if (FENVIBEXTools.HasComponent<TerrainInvalid>(this))
            return false;

        // Special rule for massive units. C.O.S. Rulebook, pg33
        bool isMassive = unit.IsMassive;

        // Flying units can jump over any terrain that isn't invalid.
        if (!unit.IsFlying)
        {
            TerrainBase[] terrainComponents = GetComponents<TerrainBase>();
            foreach (TerrainBase terrain in terrainComponents)
            {
                if (!terrain.CanEnter)
                    return false;

                if (isMassive && terrain is TerrainBuilding)
                    return false;
            }
        }

        return true;
    }

	/// <summary>
	/// True if any terrain component on this hex stops movement; a hex with no terrain returns
	/// false.
	/// </summary>
	public bool StopsMovement() {
		TerrainBase[] terrainComponents = GetComponents<TerrainBase>();
		foreach (TerrainBase terrain in terrainComponents) {
			if (terrain.StopsMovement) {
				return true;
			}
		}
		
		return false;
	}

    /// <summary>
    /// A TerrainSwarm stops movement even for units that ignore movement rules; with a null unit
    /// only the terrain result counts.
    /// </summary>
    public bool StopsMovement(UnitController unit) {
        if (FENVIBEXTools.HasComponent<TerrainSwarm>(this))
            return true;

		bool containsImpassableTerrain = StopsMovement();

        if (unit == null)
            return containsImpassableTerrain;

        // check if unit can ignore movement rules and the hex has something
        // that would retard movement
        if (containsImpassableTerrain && unit.CanIgnoreMovementRules())
            return false;

		return containsImpassableTerrain;
	}

    /// <summary>
    /// Also looks at terrain on child objects, unlike the movement checks, and stops at the first
    /// blocker because the flag is already set.
    /// </summary>
    public LineOfSightFlags GetBlockingFlags() {
        LineOfSightFlags flags = LineOfSightFlags.None;
        if (!Data.IsEmpty)
            flags |= LineOfSightFlags.Units;

        TerrainBase[] components = GetComponentsInChildren<TerrainBase>();
        foreach (TerrainBase component in components) {
            if (component.BlocksLOS) {
                flags |= LineOfSightFlags.BlockingTerrain;
                break;
            }
        }

        return flags;
    }

	/// <summary>
	/// An occupied hex with clear terrain still counts as blocking, because any flag counts.
	/// </summary>
	public bool BlockLOS() {
        LineOfSightFlags flags = GetBlockingFlags();
        return flags != LineOfSightFlags.None;
	}
	
	public GameObject GetGameObject () {
		return gameObject;
	}
	
	public void ModifierAdded(ModifierBase newMod) {
		ModifiersChanged(this);
	}
	
	/// <summary>
	/// Unlike ModifierAdded, the notification waits for the end of the frame, so listeners see the
	/// hex after that frame's changes.
	/// </summary>
	public void ModifierRemoved(ModifierBase newMod) {
		StartCoroutine(CoroutineWaitFrameAndModifiersChanged());
	}
    
    /// <summary>
    /// Neighbours within one step, excluding this hex itself.
    /// </summary>
    public HashSet<HexController> GetSurroundingHexes()
    {
        return HexBoard.GetNeighborHexes(this, 1, (HexController hex) => hex != this);
    }

	private IEnumerator CoroutineWaitFrameAndModifiersChanged(){
        yield return new WaitForEndOfFrame();

		ModifiersChanged(this);
	}

    /// <summary>
    /// Exit is raised before enter, each only for a non-null unit and when handlers exist: a change
    /// from unit A to unit B raises UnitExit(A), then UnitEnter(B).
    /// </summary>
    private void OnUnitChanged(UnitController prevUnit, UnitController newUnit)
    {
        if (UnitExit != null && prevUnit != null)
        {
            UnitExit(prevUnit);
        }

        if (UnitEnter != null && newUnit != null)
        {
            UnitEnter(newUnit);
        }
    }

	/// <summary>
	/// Produces
	/// &lt;elementName&gt;&lt;Data&gt;&lt;X/&gt;&lt;Z/&gt;&lt;/Data&gt;&lt;/elementName&gt;, which
	/// DeserializeHex reads back.
	/// </summary>
	public XElement Serialize(string elementName)
    {
        XElement element = new XElement(elementName);
        element.Add(_data.Serialize());

		return element;
	}

	/// <summary>
	/// Returns null without a root or Data element; X and Z must exist and be integers, otherwise
	/// this throws. The result is whatever HexBoard.GetHex returns for those coordinates.
	/// </summary>
	public static HexController DeserializeHex(XElement hexRoot)
    {
        if (hexRoot == null)
            return null;

        XElement dataElement = hexRoot.Element("Data");
        if (dataElement == null)
            return null;

		int dataX = int.Parse(dataElement.Element("X").Value);
		int dataZ = int.Parse(dataElement.Element("Z").Value);

        return HexBoard.GetHex(dataX, dataZ);
	}
}
