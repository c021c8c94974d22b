/*
 * Keeps NGUI objects placed on screen over points in the 3D world. Each created object is
 * registered against a world Transform. Camera movement, reported through CameraController's Moved
 * event, repositions every registered object. LateUpdate repositions only the objects created for
 * transform tracking, and only when their anchor has moved. Both paths end in
 * SyncScreenObjectToWorldAnchor, which projects the anchor through the main 3D camera. Every add
 * or remove rebuilds the cached enumerator that the camera path walks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Anchor2DController : MonoBehaviour 
{
    //Components
    public UICamera uiCam;

    //Data
    private static string kTag = "Effect2D";
    private static Anchor2DController _instance;

    /// <summary>
    /// Every created 2D object, mapped to the world Transform it follows;
    /// SyncScreenObjectToWorldAnchor ignores objects missing from here.
    /// </summary>
    private Dictionary<GameObject, Transform> _allSyncObjects = new Dictionary<GameObject, Transform>();
    /// <summary>
    /// Mirrors the keys of _syncTransforms so LateUpdate can walk anchors by index;
    /// RemoveObjectFromSyncTransforms drops an anchor from both together.
    /// </summary>
    private List<Transform> _syncTransformKeys = new List<Transform>();
    /// <summary>
    /// Holds only objects made by CreateTransformChange2DAnchor, grouped by anchor, so several
    /// objects sharing one anchor move together.
    /// </summary>
    private Dictionary<Transform, List<GameObject>> _syncTransforms = new Dictionary<Transform,List<GameObject>>();
    private Camera cam3D = null;
    /// <summary>
    /// Rebuilt by InvalidateEnumerator after each change to _allSyncObjects, because advancing a
    /// dictionary enumerator created before a change throws.
    /// </summary>
    private Dictionary<GameObject, Transform>.Enumerator _myEnumerator;


    //Accessors
    public static Anchor2DController Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject tObj = GameObject.FindGameObjectWithTag(kTag);
                
                if (tObj != null)
                {            
                    _instance = tObj.GetComponent<Anchor2DController>();
                }
            }

            return _instance;
        }
    }


    //Methods
    void Awake()
    {
        if(_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }

        InvalidateEnumerator();
    }

    void Start()
    {
        if (CameraController.Instance != null)
        {
            // Captured once, and SyncScreenObjectToWorldAnchor projects through it, so
            // CameraController must exist by Start.
            cam3D = CameraController.Instance.MainCamera;
        }
    }
    void OnDestroy()
    {
        _allSyncObjects.Clear();
        _allSyncObjects = null;

        _syncTransformKeys.Clear();
        _allSyncObjects = null;

        _syncTransforms.Clear();
        _syncTransforms = null;

        if (_instance == this)
        {
            _instance = null;
        }
    }
    void LateUpdate()
    {
        if (_syncTransformKeys == null || _syncTransformKeys.Count <= 0) { return; }
        
        Transform WorldAnchor = null;

        for (int j = 0; j < _syncTransformKeys.Count; j++)
        {
            WorldAnchor = _syncTransformKeys[j];

            // Unity sets hasChanged on any transform change but does not clear it, so it is
            // cleared here after the anchor's objects are moved.
            if (WorldAnchor != null && WorldAnchor.hasChanged)
            {
                foreach (GameObject objToSync in _syncTransforms[WorldAnchor])
                {
                    SyncScreenObjectToWorldAnchor(objToSync);
                }

                WorldAnchor.hasChanged = false;
            }
        }
    }

    public IEnumerator CoroutineWaitFrameAndUpdateAnchors()
    {
		yield return null;

		InvalidateEnumerator();

        OnCameraMoved();

        yield return null;
	}

    //This effectively freezes where the 2d asset is currently on screen.  I.E. - star shows up - player toggles affiliation filter camera.  Star will draw on the top left or top right forever and never move
	public GameObject CreateCameraMove2DAnchor(GameObject prefab2D, Transform worldAnchorTransform)
	{
		// Registered only in _allSyncObjects, so this object is repositioned on camera movement
		// but not when its anchor moves.
		return CreateNew2DAnchorGameObject(prefab2D, worldAnchorTransform);
	}
    //This both freezes where the 2d asset is currently on screen and tracks the unit created
	public GameObject CreateTransformChange2DAnchor(GameObject prefab2D, Transform worldAnchorTransform)
	{
        // Registered in both maps, so the object follows camera moves and also its anchor's own
        // movement in LateUpdate.
        GameObject retval = CreateNew2DAnchorGameObject(prefab2D, worldAnchorTransform);

		AddTransformToSyncTransforms(retval, worldAnchorTransform);
		
        return retval;
	}
	
	public void Remove2DAnchorObject(GameObject toRemove)
    {
		// Objects that are not registered are ignored, so removing the same object twice does
		// nothing the second time.
		if(!_allSyncObjects.ContainsKey(toRemove)){return;}
		
        RemoveObjectFromSyncTransforms(_allSyncObjects[toRemove], toRemove);
        _allSyncObjects.Remove( toRemove );

        Destroy(toRemove);
		
        // The camera callback is detached when the last object goes and is attached again when the
        // count returns to one.
        if (_allSyncObjects.Count <= 0 && CameraController.Instance != null)
        {
            CameraController.Instance.Moved -= OnCameraMoved;
        }

        InvalidateEnumerator();
    }

    private GameObject CreateNew2DAnchorGameObject(GameObject prefab2D, Transform syncTransform)
    {
        //create new anchored 2d object
        GameObject retval = NGUITools.AddChild(this.gameObject, prefab2D);
        // The number is the count before adding, so the first object is named "2D Anchor (0)".
        retval.name = "2D Anchor (" + _allSyncObjects.Count + ")";
        _allSyncObjects.Add(retval, syncTransform);

        // Removing the handler before adding it keeps a single subscription; this step needs
        // CameraController.Instance to exist.
        if (_allSyncObjects.Count == 1)
        {
            //set callback for camera movement
			CameraController.Instance.Moved -= OnCameraMoved;
            CameraController.Instance.Moved += OnCameraMoved;
        }

        InvalidateEnumerator();

        return retval;
    }

    public void AddTransformToSyncTransforms(GameObject newObj, Transform transAnchor)
    {
        if (_syncTransforms.ContainsKey(transAnchor))
        {
            _syncTransforms[transAnchor].Add(newObj);
        }
        else
        {
            //create new element in dictionary
            List<GameObject> syncToListAlloc = new List<GameObject>(1);
            syncToListAlloc.Add(newObj);

            _syncTransforms.Add(transAnchor, syncToListAlloc);

            _syncTransformKeys.Add(transAnchor);
        }
    }
    private void RemoveObjectFromSyncTransforms(Transform anchorTransform, GameObject toRemove)
    {
        if(!_syncTransforms.ContainsKey(anchorTransform)){return;}

        List<GameObject> anchorList = _syncTransforms[anchorTransform];
        anchorList.Remove(toRemove);
        
        // An anchor with no objects left leaves both the map and the key list, so LateUpdate stops
        // checking it.
        if(anchorList.Count <= 0)
        {
            _syncTransforms.Remove(anchorTransform);
            _syncTransformKeys.Remove(anchorTransform);
        }
    }

    public void SyncScreenObjectToWorldAnchor(GameObject objToSync)
    {
        if (objToSync == null) { return; }
        if (!_allSyncObjects.ContainsKey(objToSync)) { return; }

        Vector3 UISpacePosition;

        Transform WorldAnchor = _allSyncObjects[objToSync];
        // The anchor goes from world space to screen pixels through the 3D camera, then into UI
        // space, where it is used as this object's local position.
        UISpacePosition = GameUIManager.Instance.ScreenSpaceIntoUISpace(cam3D.WorldToScreenPoint(WorldAnchor.position));

        // A depth of zero or less hides the object instead of moving it; a later sync with
        // positive depth shows it again.
        if (UISpacePosition.z <= 0f)
        {
            if (objToSync.activeInHierarchy)
            {
                objToSync.SetActive(false);
            }
            return;
        }
        else if (!objToSync.activeInHierarchy)
        {
            objToSync.SetActive(true);
        }

        objToSync.transform.localPosition = UISpacePosition;
    }
    private void OnCameraMoved()
    {
        // Dictionary enumerators are structs, so this copy advances while the field keeps its
        // start position, and each camera move walks every object from the start.
        Dictionary<GameObject, Transform>.Enumerator enumerator = _myEnumerator;

        while (enumerator.MoveNext())
        {
            SyncScreenObjectToWorldAnchor(enumerator.Current.Key);
        }
    }

    private void InvalidateEnumerator()
    {
        _myEnumerator = _allSyncObjects.GetEnumerator();
    }
}
