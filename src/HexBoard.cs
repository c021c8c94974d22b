/*
 * Owns the single active hex board and answers queries about it through static methods that
 * forward to the instance, returning null, 0 or -1, or doing nothing, when no board exists.
 * InitializeBoard must run once the board's hexes exist: it files every child HexController into a
 * flat array indexed from doubled offset coordinates, and lookups, neighbour rings and section
 * queries read that array. Highlight, selection and destination calls change visuals and track
 * which hexes are highlighted. Section queries mirror Left and Right while isFlipped is set, and
 * each new player turn updates that flag. Camera zoom fades the grid and section colours, and
 * Serialize writes the board with its terrain and deployment hexes to XML.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

[RequireComponent(typeof(HexBoardView), typeof(HexBoardData))]
public class HexBoard : MonoBehaviour
{
    #region Field Variables
    /// <summary>
    /// Smallest zoom change that triggers a colour update, also used as the height the selection
    /// marker is lifted above a hex.
    /// </summary>
    private const float kTransDiffLimit = 0.01f;

    /// <summary>
    /// Every hex given a highlight since the last full clear, so ImplClearHighlights can hide them
    /// all.
    /// </summary>
    private HashSet<HexController> _currentlyHighlightedHexes;
    private List<HexController> _pulsingHighlights = new List<HexController>();
    private List<HexController> _victoryPointHexes;

    public List<HexHighlightColor> highlightColors = new List<HexHighlightColor>();

    /// <summary>
    /// Holds the wrapper for accessing hexes by coordinate (x,y).
    /// </summary>
    public HexBoardData Data;

    /// <summary>
    /// Holds the wrapper for board level visuals.
    /// </summary>
    public HexBoardView View;

    /// <summary>
    /// Determines flipping for a "mirrored" look for a second player
    /// </summary>
    public bool isFlipped = false;


    /// <summary>
    /// A reference to the selection game object
    /// </summary>
    public GameObject HexSelection;

    /// <summary>
    /// A reference to the destination view
    /// </summary>
    public HexDestination DestinationView;

    /// <summary>
    /// Flat board storage: the hex at doubled coordinates (x, y) sits in slot y * Width + x / 2,
    /// and slots with no hex stay null.
    /// </summary>
    private HexController[] _allHexes;
    private HexSectionalLine[] _sectionalLines;
    /// <summary>
    /// Grid materials that are recoloured together on zoom and reset to the base line colour in
    /// OnDestroy.
    /// </summary>
    private List<Material> _matsHexGridColor = new List<Material>();
    /// <summary>
    /// Colour from the last transparency pass, given to materials registered later so they match
    /// the ones already registered.
    /// </summary>
    private Color _lastHexGridColor;
    /// <summary>
    /// Zoom at the last transparency pass; MaxValue makes the first OnCameraMoved always apply.
    /// </summary>
    private float _lastTransCamZoom = float.MaxValue;

    private static HexBoard _instance;
    #endregion Field Variables

    #region Singleton Accessor Methods
    /// <summary>
    /// Getter for the Singleton instance of the HexBoard
    /// </summary>
    public static HexBoard Instance { get { return _instance; } }

    /// <summary>
    /// Getter for Singleton instance of the HexBoard's actual existance
    /// </summary>
    public static bool IsPresent { get { return _instance != null; } }


    /// <summary>
    /// Getter for easy access to the HexBoardData
    /// </summary>
    public static HexBoardData BoardData { get { return _instance != null ? _instance.Data : null; } }

    /// <summary>
    /// Getter for easy access to the HexBoardView
    /// </summary>
    public static HexBoardView BoardView { get { return _instance != null ? _instance.View : null; } }

    /// <summary>
    /// Getter for easy access to the HexDestination View
    /// </summary>
    public static HexDestination Destination { get { return _instance != null ? _instance.DestinationView : null; } }


    /// <summary>
    /// Convenience Property
    /// </summary>
    public static float HexSize { get { return _instance != null ? _instance.Data.HexSize : -1; } }
    /// <summary>
    /// Returns the total number of tiles that make up the hexboard.
    /// </summary>
    public static int NumberOfTiles { get { return _instance != null ? _instance._allHexes.Length : 0; } }
    /// <summary>
    /// Returns the width in Axial Coordinate Values
    /// </summary>
    public static int Width { get { return _instance != null ? _instance.Data.Width : 0; } }
    /// <summary>
    /// Returns the height in Axial Coordinate Values
    /// </summary>
    public static int Height { get { return _instance != null ? _instance.Data.Height : 0; } }

    /// <summary>
    /// Null until InitializeBoard has run on the board.
    /// </summary>
    public static HexSectionalLine[] SectionalLines { get { return _instance != null ? _instance._sectionalLines : null; } }
    #endregion Singleton Accessor Methods

    #region Instance Array Accessors

    /// <summary>
    /// Out-of-range indices give null rather than throwing.
    /// </summary>
    private HexController this[int index1D]
    {
        get
        {
            if (index1D < 0 || index1D >= _allHexes.Length)
            {
                return null;
            }
            return _allHexes[index1D];
        }
    }

    /// <summary>
    /// Off-board or wrong-parity coordinates map to -1 in GetNetIndex1D and so give null.
    /// </summary>
    private HexController this[int x, int y]
    {
        get
        {
            int index1D = GetNetIndex1D(x, y);
            if (index1D < 0 || index1D >= _allHexes.Length)
            {
                return null;
            }
            return _allHexes[index1D];
        }
    }

    /// <summary>
    /// uint.MaxValue, the invalid result of GetNetIndex1D(HexController), casts to -1 and so
    /// returns null.
    /// </summary>
    private HexController this[uint index1D]
    {
        get { return this[(int)index1D]; }
    }

    /// <summary>
    /// Columns per section; in doubled x a section spans 2 * SectionWidth values.
    /// </summary>
    private int SectionWidth
    {
        get { return Data.SectionWidth; }
    }
    #endregion Instance Array Accessors

    #region Unity Wrapped Lifecycle Methods
    /// <summary>
    /// A second board destroys its own GameObject, so only the first stays registered; the
    /// surviving board starts with no selection and an empty destination.
    /// </summary>
    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            DebugBehaviour.Log("Duplicate HexBoard Destroying Object");
            Destroy(gameObject);
            return;
        }

        _instance = this;
        _currentlyHighlightedHexes = new HashSet<HexController>();
        HexSelection.SetActive(false);
        ImplShowDestinationHex(null, HexDestination.DestinationType.Movement);
    }

    // Use this for initialization
    void Start()
    {
        // Hook up callbacks
        GameController.Instance.PlayerTurnBegin -= OnNewPlayerTurn;
        // Removing the handler before adding it keeps it from being subscribed twice if Start runs
        // again on this object.
        GameController.Instance.PlayerTurnBegin += OnNewPlayerTurn;
    }

    private void OnDestroy()
    {
        foreach (Material mat in _matsHexGridColor)
        {
            // Reset Material color so that changes are not saved between scenes
            if (mat != null)
            {
                mat.color = View.BattlefieldHexLineColor;
            }
        }
        _matsHexGridColor.Clear();

        // Only the registered board clears the singleton, so a destroyed duplicate leaves the live
        // board in place.
        if (_instance == this)
        {
            _instance = null;
        }
    }
    #endregion Unity Wrapped Lifecycle Methods

    #region Public Class Methods

    /// <summary>
    /// Getter for the HexController at the given index.
    /// </summary>
    /// <param name="index1D">The index to locate the HexController at.</param>
    /// <returns>HexController at given index, or null.</returns>
    public static HexController GetHex(int index1D)
    {
        return _instance != null ? _instance[index1D] : null;
    }

    /// <summary>
    /// Getter for the HexController at the given index.
    /// </summary>
    /// <param name="index1D">The index to locate the HexController at.</param>
    /// <returns>HexController at given index, or null.</returns>
    public static HexController GetHex(uint index1D)
    {
        return GetHex((int)index1D);
    }

    /// <summary>
    /// Getter for HexController at the given X and Y coordinates
    /// </summary>
    /// <param name="x">X Coordinate, range :[0, X Max)</param>
    /// <param name="y">Y Coordinate, range [0, Y Max) -> 
    /// Conversion from Axial to oddr -> x_offset = (Width/2) - (2 *y + y%2); </param>
    /// <returns>HexController at the given X,Y coordinates</returns>
    /// <see cref="http://www.redblobgames.com/grids/hexagons/"/>
    public static HexController GetHex(int x, int y)
    {
        return _instance != null ? _instance[x, y] : null;
    }

    /// <summary>
    /// Initializes the hex board after initial load, or after loading a new board.
    /// </summary>
    public static void InitializeBoard()
    {
        if (_instance != null)
        {
            _instance.ImplInitializeBoard();
        }
    }

    /// <summary>
    /// Every child hex must have on-board coordinates of matching parity, because a -1 index would
    /// make the store into _allHexes throw.
    /// </summary>
    private void ImplInitializeBoard()
    {
        _allHexes = new HexController[Width*Height];
        // Runs the colour pass before the first material is registered, so that material picks up
        // _lastHexGridColor. On a first call _sectionalLines is still null here and is skipped.
        OnCameraMoved();

        // Find each hex, load it into the array, given it's x,y translations
        // Do not rely on indexing, due to taken out coordinates
        HexController[] hexes = GetComponentsInChildren<HexController>();
        bool isFirst = true;
        foreach(HexController curHex in hexes)
        {
            if (isFirst)
            {
                // Only the first hex's shared material is registered, and every renderer using
                // that same material is recoloured through it.
                ImplAddHexGridMaterial(curHex.gameObject.GetComponentInChildren<MeshRenderer>().sharedMaterial);
                isFirst = false;
            }

            int index = GetNetIndex1D(curHex.Data.CoordinateX, curHex.Data.CoordinateZ);
            _allHexes[index] = curHex;
            
        }

        // Find the sectional settings
        _sectionalLines = GetComponentsInChildren<HexSectionalLine>();
    }
    

    /// <summary>
    /// Method for mapping hex board (x, y) coordinates to a 1D array index.
    /// </summary>
    /// <param name="x">X Coordinate in "oddr" offset coordinates</param>
    /// <param name="y">Y Coordinate in "oddr" offset coordinates</param>
    /// <returns></returns>
    public static int GetNetIndex1D(int x, int y)
    {
        return _instance != null ? _instance.ImplGetNetIndex1D(x, y) : -1;
    }

    /// <summary>
    /// Returns uint.MaxValue when there is no board or no hex; a -1 from the mapping also casts to
    /// uint.MaxValue, so callers can test that one value.
    /// </summary>
    public static uint GetNetIndex1D(HexController hex)
    {
        if (_instance == null || hex == null)
        {
            return uint.MaxValue;
        }

        return (uint) _instance.ImplGetNetIndex1D(hex.Data.CoordinateX, hex.Data.CoordinateZ);
    }

    /// <summary>
    /// Coordinates are doubled offset, so x and y must share parity and x / 2 is the column. With
    /// Width 10, (5,3) passes the parity test, x becomes 2 and the index is 3 * 10 + 2 = 32; (4,3)
    /// fails parity and returns -1 with a warning.
    /// </summary>
    private int ImplGetNetIndex1D(int x, int y)
    {
        if (((y % 2 == 0) && (x % 2 != 0)) ||
            ((y % 2 != 0) && (x % 2 == 0)))
        {
            DebugBehaviour.LogWarning(string.Format("Invalid coordinates given: [{0},{1}]",x, y));
            return -1;
        }
        if (x < 0)
        {
            return -1;
        }

        x /= 2;
        if (x >= Width)
        {
            return -1;
        }
        
        int index = y * Width + x;
        // The column is already within the row here, so this catches y outside [0, Height).
        if (index < 0 || index >= _allHexes.Length)
        {
            return -1;
        }

        return index;
    }
    #endregion Public Class Methods

    #region Highlight Methods
    /// <summary>
    /// Selects the given hex tile.
    /// </summary>
    /// <param name="toSelect"></param>
    public static void SelectHex(HexController toSelect)
    {
        if (_instance != null)
        {
            _instance.ImplSelectHex(toSelect);
        }
    }

    private void ImplSelectHex(HexController toSelect)
    {
        // A null target clears the selection instead.
        if (toSelect == null)
        {
            UnselectHex();
            return;
        }

        HexSelection.SetActive(true);
        FENVIBEXTools.ResetPlayForward(HexSelection.GetComponentInChildren<TweenScale>());
        Vector3 position = toSelect.View.transform.position;
        // Lifts the marker 0.01 above the hex, reusing kTransDiffLimit as the offset.
        position.y += kTransDiffLimit;
        HexSelection.transform.position = position;
    }

    /// <summary>
    /// Clears a currently selected hex.
    /// </summary>
    public static void UnselectHex()
    {
        if (_instance != null)
        {
            _instance.ImplUnselectHex();
        }
    }

    private void ImplUnselectHex()
    {
        HexSelection.gameObject.SetActive(false);
    }

    /// <summary>
    /// Highlights the given hex with the given color
    /// </summary>
    /// <param name="hexToHighlight">The hex to highlight.</param>
    /// <param name="type">The color to highlight with.</param>
    public static void SetHighlight(HexController hexToHighlight, HexHighlightType type)
    {
        if (_instance != null)
        {
            _instance.ImplSetHighlight(hexToHighlight, type);
        }
    }

    private void ImplSetHighlight(HexController hexToHighlight, HexHighlightType type)
    {
        if (hexToHighlight == null)
        {
            return;
        }

        // highlightColors must hold an entry for every type passed in; otherwise
        // GetHexHighlightColor returns null and reading pulse throws.
        HexHighlightColor colorProperties = GetHexHighlightColor(type);

        hexToHighlight.View.ShowHighlighted(colorProperties);
        if (!_currentlyHighlightedHexes.Contains(hexToHighlight))
        {
            _currentlyHighlightedHexes.Add(hexToHighlight);
        }

        // Re-highlighting a pulsing hex with a non-pulsing type leaves it in _pulsingHighlights
        // until one of the clear methods removes it.
        if (colorProperties.pulse)
        {
            AddPulsingHighlightHex(hexToHighlight);
        }
    }


    /// <summary>
    /// Highlights the given hex set with the given color
    /// </summary>
    /// <param name="hexesToHighlight">The set of hexes to highlight.</param>
    /// <param name="type">The color to highlight with.</param>
    public static void SetHighlights(HashSet<HexController> hexesToHighlight, HexHighlightType type)
    {
        if (_instance != null)
        {
            _instance.ImplSetHighlights(hexesToHighlight, type);
        }
    }

    private void ImplSetHighlights(HashSet<HexController> hexesToHighlight, HexHighlightType type)
    {
        if (hexesToHighlight == null)
        {
            return;
        }

        // Each entry goes through ImplSetHighlight, so null entries are skipped.
        foreach(HexController curController in hexesToHighlight)
        {
            ImplSetHighlight(curController, type);
        }
    }
    
    /// <summary>
    /// Clears all the highlighted board tiles
    /// </summary>
    public static void ClearHighlights()
    {
        if (_instance != null)
        {
            _instance.ImplClearHighlights();
        }
    }

    private void ImplClearHighlights()
    {
        foreach (HexController hex in _currentlyHighlightedHexes)
        {
            // This also skips hexes whose objects were destroyed, which Unity compares equal to
            // null.
            if (hex != null)
            {
                hex.View.HideHighlight();
            }
        }

        // Both collections are emptied after hiding, so the next highlight pass starts from
        // nothing.
        _pulsingHighlights.Clear();
        _currentlyHighlightedHexes.Clear();
    }

    /// <summary>
    /// Clears the highlight on a single hex
    /// </summary>
    public static void ClearHighlight(HexController hexToRemove)
    {
        if (_instance != null)
        {
            _instance.ImplClearHighlight(hexToRemove);
        }
    }

    private void ImplClearHighlight(HexController hexToRemove)
    {
        if (hexToRemove == null)
        {
            return;
        }

        hexToRemove.View.HideHighlight();
        _pulsingHighlights.Remove(hexToRemove);
        _currentlyHighlightedHexes.Remove(hexToRemove);
    }
    #endregion Highlight Methods

    #region Destination Methods

    public static void ShowDestinationHex(HexController toHex, HexDestination.DestinationType destinationType)
    {
        if(_instance != null)
        {
            _instance.ImplShowDestinationHex(toHex, destinationType);
        }
    }

    private void ImplShowDestinationHex(HexController toHex, HexDestination.DestinationType destinationType)
    {
        // Showing a destination always makes the arrow visible; Awake calls this with null so the
        // board starts without a target.
        DestinationView.SetArrowVisible(true);
        DestinationView.SetDestination(toHex, destinationType);
    }

    public static void SetDestinationArrowVisible(bool isVisible)
    {
        if (_instance != null)
        {
            _instance.ImplSetDestinationArrowVisible(isVisible);
        }
    }

    private void ImplSetDestinationArrowVisible(bool isVisible)
    {
        DestinationView.SetArrowVisible(isVisible);
    }

    public static void HideDestinationHex()
    {
        if (_instance != null)
        {
            // Clears only the target and leaves the arrow visibility as it was.
            _instance.DestinationView.SetDestination(null);
        }
    }
    #endregion Destination Methods

    #region Hex Grid Color Methods
    public static void AddHexGridMaterial(Material matToColor)
    {
        if (_instance != null)
        {
            _instance.ImplAddHexGridMaterial(matToColor);
        }
    }

    private void ImplAddHexGridMaterial(Material matToColor)
    {
        // The material takes the colour of the last transparency pass at once, so it matches those
        // already registered.
        matToColor.color = _lastHexGridColor;
        FENVIBEXTools.AddUniqueItem(_matsHexGridColor, matToColor);
    }
    #endregion

    #region Section Mask Methods
    public static byte GetSectionMaskForHex(HexData data)
    {
        return _instance != null ? _instance.ImplGetSectionMaskForHex(data) : (byte) 0xFF;
    }

    /// <summary>
    /// Returns a HexSection bit mask, where 0xFF, with every bit set, stands for coordinates off
    /// the board or no board at all.
    /// </summary>
    private byte ImplGetSectionMaskForHex(HexData data)
    {
        int index = GetNetIndex1D(data.CoordinateX, data.CoordinateZ);
        if (_allHexes.Length <= index || index < 0)
        {
            return 0xFF;
        }

        // On odd rows the hex where x % (2 * SectionWidth) == 2 * SectionWidth - 1 lies on a
        // border and belongs to both sides. With SectionWidth 4, odd-row x 7 gives Left | Mid and
        // x 15 gives Mid | Right.
        if (data.CoordinateZ % 2 == 1 && data.CoordinateX % (2*SectionWidth) == ((2*SectionWidth) - 1))
        {
            if (data.CoordinateX / (2 * SectionWidth) <= 0)
            {
                return (byte)(((int) GetPlayerOrientatedSection(HexSection.Left)) | ((int)HexSection.Mid));
            }
            return (byte)(((int)HexSection.Mid) | ((int)GetPlayerOrientatedSection(HexSection.Right)));
        }

        // Otherwise the section is x / (2 * SectionWidth). With SectionWidth 4, x 0 to 7 is Left,
        // 8 to 15 Mid and anything higher Right, with Left and Right swapped while isFlipped is
        // set.
        int section = data.CoordinateX / (SectionWidth*2);
        if (section <= 0)
        {
            return (byte) ((int) GetPlayerOrientatedSection(HexSection.Left));
        }
        else if (section <= 1)
        {
            return (byte)HexSection.Mid;
        }

        return (byte)GetPlayerOrientatedSection(HexSection.Right);
    }
    #endregion Section Mask Methods

    #region Grid Accessor Methods

    /// <summary>
    /// Gets all of the hexes within the given section.
    /// </summary>
    /// <param name="section">The section to select from.</param>
    /// <returns>A list of all the hextes within the given section.</returns>
    public static HashSet<HexController> GetAllHexesInSection(HexSection section)
    {
        return _instance != null ? _instance.ImplGetAllHexesInSection(section) : null;
    }

    private HashSet<HexController> ImplGetAllHexesInSection(HexSection section)
    {
        // Left and Right are swapped for the flipped player first, and the bounds are inclusive
        // columns (halved x). Any value other than the three single flags, such as a combined
        // mask, keeps the full width 0 to Width - 1.
        section = GetPlayerOrientatedSection(section);
        int evenLeft = 0;
        int evenRight = Width - 1;
        switch (section)
        {
            case HexSection.Left:
                evenRight = SectionWidth - 1;
                break;
            case HexSection.Mid:
                evenLeft = SectionWidth;
                evenRight = (2 * SectionWidth) - 1;
                break;
            case HexSection.Right:
                evenLeft = 2 * SectionWidth;
                evenRight = (3 * SectionWidth) - 1;
                break;
            default: break;
        }

        return GetAllHexesBetween(evenLeft, evenRight);
    }

    /// <summary>
    /// Collects all hexes on board that meet the given filter criteria.
    /// </summary>
    /// <param name="filterFunc">A method should return true if a given hex should be collected, false otherwise.</param>
    /// <returns>A HashSet of the HexControllers that match the given filter</returns>
    public static HashSet<HexController> GetHexes(HexFilterFunc filterFunc)
    {
        return _instance != null ? _instance.ImplGetHexes(filterFunc) : null;
    }

    private HashSet<HexController> ImplGetHexes(HexFilterFunc filterFunc)
    {
        // Returns null without a filter. The filter then receives every array slot, including null
        // ones for coordinates with no hex, so it must handle null.
        if (filterFunc == null)
        {
            return null;
        }

        HashSet<HexController> collectionSet = new HashSet<HexController>();
        foreach (HexController curHex in _allHexes)
        {
            if (filterFunc(curHex))
            {
                collectionSet.Add(curHex);
            }
        }

        return collectionSet;
    }

    public static HashSet<HexController> GetNeighborHexes(HexController origin, int radius, HexFilterFunc filterFunc = null)
    {
        return _instance != null ? _instance.ImplGetNeighborHexes(origin, radius, filterFunc) : null;
    }

    private HashSet<HexController> ImplGetNeighborHexes(HexController origin, int radius, HexFilterFunc filterFunc)
    {
        if (origin == null)
        {
            return null;
        }

        return ImplGetNeighborHexes(origin.Data.CoordinateX, origin.Data.CoordinateZ, radius, filterFunc);
    }

    private HashSet<HexController> ImplGetNeighborHexes(int x, int y, int radius, HexFilterFunc filterFunc)
    {
        // With no filter only non-null hexes are kept; a negative radius gives an empty set, and
        // radius 0 gives at most the origin.
        if (filterFunc == null)
        {
            filterFunc = delegate(HexController hex)
                                {
                                    return hex != null;
                                };
        }

        HashSet<HexController> collectionSet = new HashSet<HexController>();
        if (radius > -1)
        {
            AddNeighborHexes(x, y, radius, collectionSet, filterFunc);
        }

        return collectionSet;
    }

    public static void AddNeighborHexes(int x, int y, int radius, ICollection<HexController> setHexes, HexFilterFunc filterFunc)
    {
        if (_instance != null)
        {
            _instance.ImplAddNeighborHexes(x, y, radius, setHexes, filterFunc);
        }
    }

    public static void AddNeighborHexes(HexController sourceHex, int radius, ICollection<HexController> setHexes, HexFilterFunc filterFunc)
    {
        if (_instance != null && sourceHex != null)
        {
            _instance.ImplAddNeighborHexes(sourceHex.Data.CoordinateX, sourceHex.Data.CoordinateZ, radius, setHexes, filterFunc);
        }
    }

    private void ImplAddNeighborHexes(int x, int y, int radius, ICollection<HexController> setHexes, HexFilterFunc filterFunc)
    {
        // If no hex exists at (x, y) nothing is added, not even its neighbours.
        HexController originHex = this[x, y];
        if (originHex == null)
        {
            return;
        }

        if (filterFunc == null)
        {
            filterFunc = delegate(HexController hex)
            {
                return hex != null;
            };
        }

        if (filterFunc(originHex))
        {
            setHexes.Add(originHex);
        }

        // Ring n has six arms of n hexes, each starting at a corner of the ring and stepping
        // toward the next corner. For n = 2 the first arm visits (x+2, y+2) and (x+3, y+1) and the
        // second (x+4, y) and (x+3, y-1), giving 12 hexes in all; off-board positions come back
        // null and are skipped.
        for(int increment = 1; increment <= radius; ++ increment)
        {
            GetHexesDownArm(x + increment, y + increment, increment, 1, -1, setHexes, filterFunc);
            GetHexesDownArm(x + 2 * increment, y, increment, -1, -1, setHexes, filterFunc);
            GetHexesDownArm(x + increment, y - increment, increment, -2, 0, setHexes, filterFunc);
            GetHexesDownArm(x - increment, y - increment, increment, -1, 1, setHexes, filterFunc);
            GetHexesDownArm(x - 2 * increment, y, increment, 1, 1, setHexes, filterFunc);
            GetHexesDownArm(x - increment, y + increment, increment, 2, 0, setHexes, filterFunc);
        }
    }

    /// <summary>
    /// Getter for all of the hexes found within the board.
    /// </summary>
    /// <returns></returns>
    public static HexController[] GetAllHexes()
    {
        // Returns the live array, in which slots may be null.
        return _instance != null ? _instance._allHexes : null;
    }

    /// <summary>
    /// Performs a raycast below the given position looking for a UnitEnterSwitcher 
    /// </summary>
    /// <param name="worldPos">The 3D position in world coordinates to perform the raycast</param>
    /// <param name="result">The result found by the query.</param>
    /// <returns>True if a UnitEnterSwitcher was found, False otherwise</returns>
    public static bool TryGetSwitcher(Vector3 worldPos, out UnitEnterSwitcher result)
    {
        result = null;

        RaycastHit hit;
        // The ray starts 5 units above worldPos and runs 6 units down, reaching 1 unit below it,
        // and only the first collider hit is checked.
        if (Physics.Raycast(worldPos + Vector3.up * 5, Vector3.down, out hit, 5 + 1))
        {
            UnitEnterSwitcher unitEnter = hit.collider.GetComponent<UnitEnterSwitcher>();
            if (unitEnter != null)
            {
                result = unitEnter;
                return true;
            }
        }

        return false;
    }
    #endregion Grid Accessor Methods

    #region Event Handlers
    private void OnCameraMoved()
    {
        // Zoom changes under 0.01 since the last applied value are ignored. The factor is the
        // square of the zoom remaining: zoom 0.5 gives (1 - 0.5)^2 = 0.25, and zoom 1 gives 0.
        float percentZoom = CameraController.Instance.ZoomPercent;
        if (Mathf.Abs(percentZoom - _lastTransCamZoom) < kTransDiffLimit)
        {
            return;
        }

        SetHexTransparency((1 - percentZoom) * (1 - percentZoom));
        _lastTransCamZoom = CameraController.Instance.ZoomPercent;
    }

    private void SetHexTransparency(float alpha)
    {
        // Moves each base alpha toward a target by the factor: grid lines toward 0.4, section
        // lines toward 1. For example, a base line alpha of 0.1 with factor 0.25 gives 0.1 + (0.4
        // - 0.1) * 0.25 = 0.175.
        Color lineColor = View.BattlefieldHexLineColor;
        lineColor.a = View.BattlefieldHexLineColor.a + ((0.4f - View.BattlefieldHexLineColor.a) * (alpha));

        Color sectColor = View.BattlefieldSectionalColor;
        sectColor.a = View.BattlefieldSectionalColor.a + ((1 - View.BattlefieldSectionalColor.a) * (alpha));
        
        for (int i = 0; i < _matsHexGridColor.Count; ++i)
        {
            _matsHexGridColor[i].color = lineColor;
        }

        // Null during the first InitializeBoard pass, which colours the grid before finding the
        // lines.
        if (_sectionalLines != null && _sectionalLines.Length > 0)
        {
            for (int i = 0; i < _sectionalLines.Length; ++i)
            {
                _sectionalLines[i].SetColor(sectColor);
            }
        }

        // Kept so that materials registered after this pass get the same colour.
        _lastHexGridColor = lineColor;
    }

    #endregion Events Handlers

    #region Section Helper Functions
    private HexSection GetPlayerOrientatedSection(HexSection original)
    {
        // Only Left and Right are mirrored; Mid is returned unchanged.
        if (isFlipped)
        {
            if (original == HexSection.Left)
            {
                return HexSection.Right;
            }
            else if (original == HexSection.Right)
            {
                return HexSection.Left;
            }
        }
        return original;
    }

    private HashSet<HexController> GetAllHexesBetween(int evenLeftIndexInc, int evenRightIndexInc)
    {
        // Bounds are inclusive columns. Even rows use them as given. Odd rows start one column
        // further left, because odd-row column c - 1 sits at x = 2c - 1 across the left border,
        // and they stop at Width - 2 when the range reaches the right edge; otherwise they keep
        // the right bound of the even row before. With SectionWidth 4 and Mid, even rows take
        // columns 4 to 7 (x 8 to 14) and odd rows 3 to 7 (x 7 to 15), so both border hexes are
        // included.
        HashSet<HexController> retSet = new HashSet<HexController>();

        int index = 0;
        int currLeft = 0;
        int currRight = 0;

        for (int row = 0; row < Height; ++row)
        {
            // Collect only the odd indexed mini columns relative to the given border
            // Because they will end at a full grid cell
            if (row % 2 == 1)
            {
                if (evenLeftIndexInc > 0)
                {
                    currLeft = evenLeftIndexInc - 1;
                }

                if (evenRightIndexInc >= (Width - 1))
                {
                    currRight = Width - 2;
                }
            }
            else
            {
                currLeft = evenLeftIndexInc;
                currRight = evenRightIndexInc;
            }

            for (int col = currLeft; col <= currRight; ++col)
            {
                index = (row * Width) + col;
                // A slot with no hex puts null into the set.
                retSet.Add(_allHexes[index]);
            }
        }

        return retSet;
    }
    #endregion Section Helper Functions

    #region Changed Color Mgmt
    private HexHighlightColor GetHexHighlightColor(HexHighlightType typeHighlight)
    {
        // Searches in list order, so the first entry with a matching type wins, and null means no
        // entry matches.
        foreach (HexHighlightColor curColor in highlightColors)
        {
            if (curColor.type == typeHighlight)
            {
                return curColor;
            }
        }

        return null;
    }
    #endregion Changed Color Mgmt

    #region PulsingHexes
    private void AddPulsingHighlightHex(HexController hexToPulse)
    {
        // Keeps each hex in the list at most once.
        if (!_pulsingHighlights.Contains(hexToPulse))
        {
            _pulsingHighlights.Add(hexToPulse);
        }
    }

    private void RemovePulsingHighlightHex(HexController hexToRemove)
    {
        _pulsingHighlights.Remove(hexToRemove);
    }
    #endregion PulsingHexes

    #region Player Turn Callbacks
    private void OnNewPlayerTurn(PlayerController newPlayer)
    {
        // The incoming player's alternate-camera setting decides whether Left and Right are
        // mirrored in later section queries.
        isFlipped = newPlayer.Data.UseAltCamera;
    }
    #endregion Player Turn Callbacks

    #region Helper Functions
    // Appearance-Based Search Algorithm
    // Summarization: 
    //  Iterate down each arm in the six directions of the "appearance" of hexagons
    //  Take Hexagons down each arm & add them to the collection set if they meet the criteria.

    private void GetHexesDownArm(int startX, int startY, int numberOfHexesToGrab, int deltaX, int deltaY, ICollection<HexController> setHexes, HexFilterFunc filterFunc)
    {
        // Collects numberOfHexesToGrab positions, starting at (startX, startY) and stepping by
        // (deltaX, deltaY). Every arm step changes x and y by amounts whose sum is even, so each
        // visited coordinate keeps the origin's parity and the lookup does not reject it.
        int x = startX;
        int y = startY;
        HexController curHex = this[startX, startY];

        for (int i = 0; i < numberOfHexesToGrab; ++i)
        {
            if (curHex != null && filterFunc(curHex))
            {
                setHexes.Add(curHex);
            }

            x += deltaX;
            y += deltaY;
            curHex = this[x, y];
        }
    }

    /// <summary>
    /// Board queries keep a hex when this returns true.
    /// </summary>
    public delegate bool HexFilterFunc(HexController hex);

    /// <summary>
    /// Flags, so that section masks can combine: a border hex gets Left | Mid = 3.
    /// </summary>
    [System.Flags]
    public enum HexSection : int
    {
        Left = 0x1,
        Mid = 0x2,
        Right = 0x4
    }

    public enum HexHighlightType
    {
        Move,
        Attack,
        EnemyHighlight,
        Disabled,
        Activated,
        Selectable,
        Command,
        EnemyHighlightInactive,
        CommandPhaseOrdered
    }

    /// <summary>
    /// Inspector entry mapping a highlight type to its visuals; pulse adds the hex to the pulsing
    /// list.
    /// </summary>
    [System.Serializable]
    public class HexHighlightColor
    {
        public HexHighlightType type;
        public Color32 color;
        public Sprite sprite;
        public bool pulse;
    }
    #endregion

    #region Serialization

    public XElement Serialize()
    {
        // Writes a Board element holding the Data and View output, then a Terrain element with one
        // plural group per terrain type and a Deployable group. For example, Forests holds Forest
        // elements whose text is "x,z".
        XElement result = new XElement("Board");
        Data.Serialize(result);
        View.Serialize(result);

        XElement terrainMods = new XElement("Terrain");
        List<HexController> forestHexes = new List<HexController>();
        List<HexController> buildingHexes = new List<HexController>();
        List<HexController> waterHexes = new List<HexController>();
        List<HexController> bridgeHexes = new List<HexController>();
        List<HexController> fordHexes = new List<HexController>();
        List<HexController> tentHexes = new List<HexController>();
        Dictionary<HexController, int> deployHexes = new Dictionary<HexController, int>();

        // The true argument includes inactive children, while the deployable search below finds
        // only active ones.
        TerrainBase[] terrainModifiers = GetComponentsInChildren<TerrainBase>(true);
        foreach (TerrainBase terrainMod in terrainModifiers)
        {
            HexController hexMod = terrainMod.GetComponent<HexController>();
            if (terrainMod is TerrainForest)
            {
                forestHexes.Add(hexMod);
            }
            else if (terrainMod is TerrainBuilding)
            {
                buildingHexes.Add(hexMod);
            }
            else if (terrainMod is TerrainWater)
            {
                waterHexes.Add(hexMod);
            }
            else if (terrainMod is TerrainBridge)
            {
                bridgeHexes.Add(hexMod);
            }
            else if (terrainMod is TerrainFord)
            {
                fordHexes.Add(hexMod);
            }
            else if (terrainMod is TerrainTent)
            {
                tentHexes.Add(hexMod);
            }
            else
            {
                // Terrain kinds outside this chain are logged and left out of the file.
                DebugBehaviour.LogWarning("Unknown Terrain Modifier encountered: " + terrainMod + " (Not saving)");
            }
        }

        MissionHexDeployable[] deployables = GetComponentsInChildren<MissionHexDeployable>();
        foreach (MissionHexDeployable deploy in deployables)
        {
            HexController mod = deploy.GetComponent<HexController>();
            if (mod != null)
            {
                // Dictionary.Add throws on a repeated key, so two MissionHexDeployable components
                // resolving to the same hex would throw here.
                deployHexes.Add(mod, deploy.PlayerID);
            }
        }
        
        // Every group is written even when empty, so the output always has all six plural
        // elements.
        SerializeTerrainMods(terrainMods, forestHexes, "Forest");
        SerializeTerrainMods(terrainMods, buildingHexes, "Building");
        SerializeTerrainMods(terrainMods, waterHexes, "Water");
        SerializeTerrainMods(terrainMods, bridgeHexes, "Bridge");
        SerializeTerrainMods(terrainMods, fordHexes, "Ford");
        SerializeTerrainMods(terrainMods, tentHexes, "Tent");

        SerializeDeploymentArea(terrainMods, deployHexes);
        result.Add(terrainMods);

        return result;
    }

    private static void SerializeDeploymentArea(XElement root, Dictionary<HexController, int> deployHexes)
    {
        if (deployHexes == null)
        {
            return;
        }

        // Each Deploy element stores its owner in pID and its doubled coordinates as "x,z" text.
        XElement modElement = new XElement("Deployable");
        foreach (HexController curMod in deployHexes.Keys)
        {
            modElement.Add(new XElement("Deploy", 
                                        new XAttribute("pID", deployHexes[curMod]),
                                        string.Format("{0},{1}", curMod.Data.CoordinateX, curMod.Data.CoordinateZ)));
        }
        root.Add(modElement);
    }

    private static void SerializeTerrainMods(XElement root, List<HexController> hexesWithMod, string modName)
    {
        if (hexesWithMod == null)
        {
            return;
        }

        // The group name is the mod name plus "s", so "Water" becomes "Waters".
        XElement modElement = new XElement(modName + "s");
        foreach (HexController curMod in hexesWithMod)
        {
            modElement.Add(new XElement(modName, string.Format("{0},{1}", curMod.Data.CoordinateX, curMod.Data.CoordinateZ)));
        }
        root.Add(modElement);
    }

    #endregion Serialization
}
