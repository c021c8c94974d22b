/*
 * Shows a 3D preview of a selected unit. A singleton component loads a prefab for the unit's type
 * from Resources and places it under a fixed parent. It paints the prefab's mesh renderers with
 * that player's selection materials and moves the selection camera to the prefab's close camera
 * transform. Passing null hides the camera, and reselecting a unit of the same type and player is
 * skipped. The singleton is found by tag on first access, and duplicate components destroy
 * themselves in Awake.
 */
using UnityEngine;

public class GameUI3DSelection : MonoBehaviour
{
    private const string kTag = "3DSelection";
    private static GameUI3DSelection _instance;

    public GameObject parentSelection1;
    public Camera cameraSelection1;

    private GameUI3DSelectionUnit unitSelection1;

    /// <summary>
    /// Stays -1 until a unit loads, then holds the player ID compared in the early-return check.
    /// </summary>
    private int _curUnitPlayerID = -1;
    
    public static GameUI3DSelection Instance 
    {
        get
        {
            if (_instance == null)
            {
                // Lazy lookup of the first tagged object; if it has no component, the result stays
                // null and the lookup runs again on the next access.
                var go = GameObject.FindGameObjectWithTag(kTag);
                if (go != null) _instance = go.GetComponent<GameUI3DSelection>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }

        // Loading null starts with the selection camera disabled.
        LoadSelection1(null);
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    public void SetSelectionCamVisible(bool visible)
    {
        if (cameraSelection1 != null)
            cameraSelection1.gameObject.SetActive(visible);
    }

    public void LoadSelection1(UnitController newUnit)
    {
        LoadSelection(newUnit, parentSelection1, cameraSelection1, ref unitSelection1);
    }

    private void LoadSelection(UnitController newUnit, GameObject parent, Camera cam,
        ref GameUI3DSelectionUnit curUnit)
    {
        UnitData.UnitType newUnitType = UnitData.UnitType.Invalid;
        // A null unit maps to Invalid, so the check below only dereferences newUnit when curUnit
        // exists.
        if (newUnit != null) newUnitType = newUnit.UnitData.UnitID;

        //if the new unit is the same type and player as what's loaded, ignore
        if (curUnit != null && curUnit.UnitType == newUnitType && 
            newUnit.UnitData.PlayerID == _curUnitPlayerID) return;

        //if the new unit would be 'nothing' then we just disable the selection
        if (newUnitType == UnitData.UnitType.Invalid)
        {
            cam.gameObject.SetActive(false);
            return;
        }
        
        //kill the previous unit, we're fetching a new one
        GameObject unit = null;
        // Removes the old preview at once, not at the end of the frame, before the new one is
        // created.
        if (curUnit != null)
            DestroyImmediate(curUnit.gameObject);

        //Fetch a new unit from the resources
        unit = Instantiate3DSelection(newUnit);
        
        // On failure the camera keeps its previous state and transform.
        if (unit == null)
        {
            DebugBehaviour.LogWarning("Unable to Find 3D Selection for unit type: " + newUnit.UnitData.UnitID);
            return;
        }

        //set our parent 
        unit.transform.parent = parent.transform;
        unit.transform.localPosition = Vector3.zero;

        //grab the unit's component
        curUnit = unit.GetComponent<GameUI3DSelectionUnit>();
        // Recorded so a later call with the same type and player returns early.
        _curUnitPlayerID = newUnit.UnitData.PlayerID;

        //paint the new unit
        var renderers = curUnit.GetComponentsInChildren<Renderer>();
        foreach (var r in renderers)
        {
            if (r == null) continue;
            if (UnitManager.UnitMats== null) continue; //can be null when quitting in editor
                
            if (r is MeshRenderer || r is SkinnedMeshRenderer)
            {
                r.sharedMaterials =
                    UnitManager.UnitMats.GetSharedMaterialsForUnitTypeAndPlayer(newUnit.UnitData.UnitID,
                        newUnit.UnitData.PlayerID, UnitMaterials.MaterialType.Selection);
            }
        }

        // Copies world position and rotation once and does not parent the camera, so later moves
        // of that transform are not followed.
        SetCameraTransformToParent(cam, curUnit.CameraTransformClose);
    }

    private static GameObject Instantiate3DSelection(UnitController unitToFind)
    {
        // The prefab name is "Select3D_" followed by the resource name for the unit's type.
        string path = "Prefabs/Units/3DSelections/Select3D_" +
            UnitData.GetResourceForUnitType(unitToFind.UnitData.UnitID);

        var prefab = Resources.Load<GameObject>(path);
        return Object.Instantiate(prefab) as GameObject;
    }

    private static void SetCameraTransformToParent(Camera cam, Transform parentTransform)
    {
        cam.transform.position = parentTransform.position;
        cam.transform.rotation = parentTransform.rotation;
    }
}
