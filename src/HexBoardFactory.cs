/*
 * Builds a hex board from XML and decorates its hexes. CreateBoard instantiates the board prefab,
 * reads its identifier and size, fixes the hex size and lays out hex objects under it. Mission and
 * terrain XML then add components to hexes named by "x,z" text, parsed by GetCoordsFromXml.
 * Mission entries find hexes through HexBoard.GetHex, while terrain entries scan a hex array
 * passed in by the caller. CoroutineCleanBoard strips the added components again and keeps each
 * hex's core components.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Collections;
using System.Text.RegularExpressions;

public static class HexBoardFactory {
	public static void CreateBoard(XElement boardXml){
		GameObject hexBoardGo = Object.Instantiate(Resources.Load<GameObject>("Prefabs/HexBoard")) as GameObject;

		hexBoardGo.name = "HexBoard";
		HexBoard hexBoard = hexBoardGo.GetComponent<HexBoard>();
		hexBoard.Data.Deserialize(boardXml);
		// HexSize is assigned after Deserialize because the XML carries no hex size, and before
		// BuildHexGrid, which derives every spacing from it.
		hexBoard.Data.HexSize = 2.13f;

        // The object is renamed once the identifier is known, e.g. an Id of "A1" gives
        // "HexBoard(A1)".
        hexBoardGo.name = string.Format("HexBoard({0})", hexBoard.Data.BoardId);
		
		BuildHexGrid(hexBoard.Data, hexBoardGo.transform);
	}

    public static IEnumerator CoroutineCleanBoard(HexBoard board)
    {
        // Hexes come from the static HexBoard.GetAllHexes, and null entries are skipped.
        foreach (HexController hexToClean in HexBoard.GetAllHexes())
        {
            if (hexToClean == null)
                continue;

            // Every MonoBehaviour except the four core hex components is destroyed, which includes
            // terrain components added below, since those are constrained to MonoBehaviour.
            Component[] components = hexToClean.GetComponents<MonoBehaviour>();
            Component curComponent = null;
            for(int i = 0; i < components.Length; ++i)
            {
                curComponent = components[i];
                if (curComponent is HexController || curComponent is HexData || curComponent is HexView || curComponent is AStarNode)
                    continue;

                Object.Destroy(curComponent);
            }
        }

        // Destroy takes effect at the end of the frame, so yielding once lets a caller that waits
        // on this coroutine resume after the components are gone.
        yield return null;
    }

    /// <summary>
    /// Returns false only when the board or XML is null. Missing container elements, entries
    /// without exactly two coordinate parts and unknown hexes are skipped silently, so true does
    /// not mean anything was applied.
    /// </summary>
    public static bool ApplyMissionXmlToBoard(HexBoard board, XElement missionXml)
    {
		if (board == null || missionXml == null)
		{
			DebugBehaviour.LogError("Invalid input");
			return false;
		}

        // Each call pairs a container element with its child name and the component to attach,
        // e.g. <TentHexes><TentHex>3,4</TentHex></TentHexes> adds MissionHexTent to hex (3,4).
        AddMissionHexes<MissionHexDestroy>(board, missionXml.Element("DestructableHexes"), "DestroyHex");
        AddMissionHexes<MissionHexTent>(board, missionXml.Element("TentHexes"), "TentHex");
        AddMissionHexes<MissionHexVictoryPoint>(board, missionXml.Element("VPHexes"), "VPHex");
        AddMissionHexes<MissionTheHill>(board, missionXml.Element("HillHexes"), "HillHex");
        AddMissionHexes<MissionHexEndZone>(board, missionXml.Element("EndZones"), "EndZone");
        AddMissionHexes<MissionHexArcaneLore>(board, missionXml.Element("ArcaneHexes"), "ArcaneHex");
        AddMissionHexes<MissionHexCaravan>(board, missionXml.Element("CaravanHexes"), "CaravanHex");
        AddMissionHexes<MissionHexRush>(board, missionXml.Element("RushHexes"), "RushHex");
        AddMissionHexes<MissionHexAssassination>(board, missionXml.Element("AssassinationHexes"), "AssassinationHex");
        AddMissionHexes<MissionHexLivestock>(board, missionXml.Element("LivestockHexes"), "LivestockHex");
        AddMissionHexes<MissionHexRefugee>(board, missionXml.Element("RefugeeHexes"), "RefugeeHex");
        AddMissionHexes<MissionHexEscort>(board, missionXml.Element("EscortTargets"), "EscortTarget");
        AddMissionHexes<MissionHexEscortDestination>(board, missionXml.Element("EscortDestinations"), "EscortDestination");
		AddMissionHexes<MissionHexStronghold>(board, missionXml.Element("StrongholdHexes"), "StrongholdHex");
		
        return true;
    }

    private static void AddMissionHexes<T>(HexBoard board, XElement elementParent, string elementChildName) where T : MissionHexBase
    {
        if (board == null || elementParent == null)
            return;

        int xCoord, zCoord;
		
        HexController curHex = null;
        T curXmlRule = null;
        // Only children with the given name are read, unlike AddModifierCollection, which takes
        // every child.
        foreach (XElement curElement in elementParent.Elements(elementChildName))
		{
            if (!GetCoordsFromXml(curElement.Value, out xCoord, out zCoord))
                continue;

			curHex = HexBoard.GetHex(xCoord, zCoord);
			// This would typically mean that we have bad hex data in our mission xml
			// We don't have a hex set for this tagged position.
			if (curHex == null)
                continue;

			// Ignore if the xml rule already exists.
            if (FENVIBEXTools.HasComponent<T>(curHex))
                continue;

            // The component receives the whole XML element, so it can read more than the
            // coordinates; a hex that already has T keeps its first configuration.
            curXmlRule = curHex.gameObject.AddComponent<T>();
            curXmlRule.InitializeHex(curElement);
		}
    }

	/// <summary>
	/// Creates a unit of the given type through UnitController.CreateUnit with 0 as its second
	/// argument and places it on startHex; when creation fails it logs and returns null.
	/// </summary>
	private static UnitController CreateNPC(UnitData.UnitType npcType, HexController startHex){
		UnitController newEnemy = UnitController.CreateUnit(npcType, 0);
		if (newEnemy == null) {
			DebugBehaviour.LogError("Unable to create NPC: " + npcType);
			return null;
		}
		
        newEnemy.Initialize(startHex, 0);

		return newEnemy;
	}
	
	/// <summary>
	/// The type name picks the model: TerrainForest yields "Forest", so the path is
	/// "Prefabs/Terrain/Forest_3D". A type name without "Terrain" gives an empty group and the path
	/// "Prefabs/Terrain/_3D". The component and model are added together only when the hex lacks T,
	/// so repeated calls never stack models.
	/// </summary>
	public static void AddTerrainToHex<T>(HexController hex) where T : MonoBehaviour
	{
		// finds out "Forest", "Water", etc.
		string resourceName = Regex.Match(typeof(T).Name, "Terrain(\\w+)").Groups[1].Value;

		// hack: get our model, currently named as "Forest_3D"
		string goName = resourceName + "_3D";

		string resourcePath = "Prefabs/Terrain/" + goName;
		
		if (!FENVIBEXTools.HasComponent<T>(hex))
        {
			hex.gameObject.AddComponent<T>();
			Spawn3DTerrainModel(hex, goName, resourcePath);
		}
	}
	
	/// <summary>
	/// Lays out offset rows: rows are 1.5 × HexSize apart and hexes in a row 1.732 × HexSize apart,
	/// with odd rows indented. X is numbered in steps of two, even rows using even X and odd rows
	/// odd X. With Width 3 and HexSize 2.13, row 0 holds X 0, 2, 4 at local x 0, 3.689, 7.378, and
	/// row 1 holds X 1, 3 at local z 3.195.
	/// </summary>
	private static void BuildHexGrid(HexBoardData data, Transform parent) {		
		float offsetX = 1.732f * data.HexSize;
		float offsetY = 1.5f * data.HexSize;
		
		float rightJustify, repeat;
		int shift;
		
		// The prefab is loaded once and instantiated per hex; it must have a HexController,
		// otherwise the lines below throw.
		GameObject resource = Resources.Load<GameObject>("Prefabs/Hex");
		
		for (int z = 0; z < data.Height; ++z){
			if (z % 2 == 0) {
				rightJustify = 0;
				repeat = data.Width;
				shift = 0;
			} else {
				rightJustify = HexHelper.kRoot3Div2 * data.HexSize;
				// Odd rows hold one hex fewer so their indented hexes stay inside the even rows'
				// span; a Width of 1 leaves odd rows empty.
				repeat = data.Width - 1;
				shift = 1;
			}
			
			for (int x = 0; x < repeat; ++x) {
                GameObject hexGO = Object.Instantiate(resource) as GameObject;
                HexController hex = hexGO.GetComponent<HexController>();
				
                hex.Data.SetCoordinates(x * 2 + shift, z);
				
                hex.View.HexSize = data.HexSize;

                hexGO.transform.parent = parent;
                hexGO.name = string.Format("X:{0}, Z:{1}", x * 2 + shift, z);
                hexGO.transform.localPosition = new Vector3(rightJustify + offsetX * x, 0.01f, z * offsetY);
			}
		}
	}

    /// <summary>
    /// Hexes are matched against the supplied array rather than looked up on the board. A null
    /// argument does nothing, and a missing category element skips that terrain type.
    /// </summary>
    public static void ApplyTerrainXMLToBoard(XElement terrainXML, HexController[] boardHexes)
    {
        if (boardHexes == null || terrainXML == null)
            return;

        AddModifierCollection<TerrainForest>(boardHexes, terrainXML.Element("Forests"));
        AddModifierCollection<TerrainBuilding>(boardHexes, terrainXML.Element("Buildings"));
        AddModifierCollection<TerrainWater>(boardHexes, terrainXML.Element("Waters"));
        AddModifierCollection<TerrainBridge>(boardHexes, terrainXML.Element("Bridges"));
        AddModifierCollection<TerrainFord>(boardHexes, terrainXML.Element("Fords"));
        AddModifierCollection<TerrainInvalid>(boardHexes, terrainXML.Element("Invalids"));
        AddModifierCollection<TerrainInvalidLOS>(boardHexes, terrainXML.Element("InvalidLOSs"));
    }

    private static void AddModifierCollection<T>(HexController[] allHexes, XElement collection) where  T : MonoBehaviour
    {
        if (collection == null)
            return;

        int xCoord = -1;
        int yCoord = -1;
        HexController curHex = null;
        // Every child element counts, whatever its name, and each coordinate is compared with the
        // whole array, so cost grows with entries × hexes. A coordinate matching no hex is
        // ignored, and unlike AddTerrainToHex no 3D model is spawned.
        foreach (XElement curElement in collection.Elements())
        {
            if (!GetCoordsFromXml(curElement.Value, out xCoord, out yCoord))
                continue;

            for (int i = 0; i < allHexes.Length; ++i)
            {
                curHex = allHexes[i];
                if (curHex != null && curHex.Data.CoordinateX == xCoord && curHex.Data.CoordinateZ == yCoord)
                    curHex.gameObject.AddMissingComponent<T>();
            }
        }
    }
	
	private static void Spawn3DTerrainModel(HexController currentHex, string name, string resourcePath){
		GameObject terrainPrefab = Get3DTerrainModel(resourcePath);

		if (terrainPrefab != null) {
			FENVIBEXTools.ParentObject(currentHex.gameObject, terrainPrefab, Vector3.zero, terrainPrefab.transform.localRotation, terrainPrefab.transform.localScale);
			// Assigning transform.parent keeps the world pose, so the model stays where
			// ParentObject placed it but does not follow the hex afterwards.
			terrainPrefab.transform.parent = null;
			terrainPrefab.name = name;
		}
	}
	
	private static GameObject Get3DTerrainModel(string resourcePath){
		GameObject prefab = Resources.Load<GameObject>(resourcePath);

		// A missing resource returns null, so Spawn3DTerrainModel does nothing while
		// AddTerrainToHex has still added the component.
		if(prefab == null){
			return null;
		}

		GameObject terrainPrefab = Object.Instantiate(prefab) as GameObject;

		return terrainPrefab;
	}

    /// <summary>
    /// Parses "x,z": "3,4" gives (3, 4) and true; null, empty, or a part count other than two ("3",
    /// "3,4,5") gives (-1, -1) and false. The parts go to int.Parse, which accepts surrounding
    /// spaces but throws on text such as "a,4".
    /// </summary>
    private static bool GetCoordsFromXml(string value, out int xCoord, out int yCoord)
    {
        xCoord = -1;
        yCoord = -1;
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }

        string[] split = Regex.Split(value, ",");
        if (split.Length != 2)
        {
            return false;
        }

        xCoord = int.Parse(split[0]);
        yCoord = int.Parse(split[1]);

        return true;
    }
}
