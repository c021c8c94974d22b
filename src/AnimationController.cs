/*
 * Precomputes a mesh for each animation frame of each unit type and animates every registered
 * clone by swapping its MeshFilter's shared mesh. Awake builds a table of the unit types that can
 * have baked meshes. CoroutineReadAnimationData has AnimationBaker fill the shared mesh arrays for
 * the requested types, optimizes them one unit per frame, and only then marks the controller
 * initialized. Update advances each clone added through AddClone by one frame per draw, with a
 * minimum interval between draws. ShutdownScene destroys the meshes and clears the static state so
 * loading can run again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
This class manages a number of effeciency-related tasks to improve performance on weaker android and ios tablets

TASKS IMPLEMENTED:
1. Centralized Class for managing all clones
2. Baking all Animations Per Unit and Caching the Meshes
3. Updating Meshes directly when drawing and cutting down meshfilter costly functions
*/
public class AnimationController : MonoBehaviour
{	
	private const string kTag = "AnimationController";
    private const float k30FPSDrawTime = 1f / 30f;
    private const float k60FPSDrawTime = 1f / 60f;

    /// <summary>
    /// The number of enum values minus the excluded ones; it sizes both _bakedMeshes and
    /// _indexAlignedTypes.
    /// </summary>
    private static int _uniqueUnitCount;
	private static int _cloneCount = 0;
	/// <summary>
	/// One array of frame meshes per slot of _indexAlignedTypes; a null slot means that unit type
	/// was not loaded.
	/// </summary>
	private static Mesh[][] _bakedMeshes;
	
	/// <summary>
	/// Packed array: the first _cloneCount entries are the live clones and later slots are null,
	/// and the array doubles when full.
	/// </summary>
	public MeshBakeClone[] Clones;
	public bool IsInitialized = false;
	private bool _isReading = false;
	/// <summary>
	/// Slot i names the unit type whose meshes sit in _bakedMeshes[i];
	/// ConvertUnitTypeIntoBakesMeshIndex searches it linearly.
	/// </summary>
	private static UnitData.UnitType[] _indexAlignedTypes = null;

	/// <summary>
	/// Types with no baked animations; DoesUnitHaveAnimationData rejects them and Awake leaves them
	/// out of the slot table.
	/// </summary>
	private static UnitData.UnitType[] _excludedTypes = 
	{
		UnitData.UnitType.Invalid,
		UnitData.UnitType.Daqan_Roc,
		UnitData.UnitType.Uthuk_BloodSister, 
		UnitData.UnitType.Uthuk_Ravos,
		UnitData.UnitType.Uthuk_ChaosLord,
		UnitData.UnitType.Daqan_Peasant
	};
	
    private float _lastDrawTime;
	
	private static AnimationController _instance;
	
	
	//Accessors
	public static AnimationController Instance
	{
		get { return _instance; }
	}
	
	// Events
	public event System.Action<float> ProgressChanged;
	public event System.Action LoadingFinished;
	
	//Methods
    [ExecuteInEditMode]
	void OnDestroy()
	{
		if (_instance == this)
		{
			ShutdownScene();
			_instance = null;
		}
	}
	
	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			DebugBehaviour.LogWarning("Duplicate Animation Controller found.  Destroying self.");			
			Destroy(this);
			return;
		}
		
		_instance = this;

		if (Clones == null || Clones.Length == 0)
		{
			Clones = new MeshBakeClone[64];//needs to be enough to accommodate all swordsman from bandit swarm.  Could make this smaller for smaller factions
			//Note that the clones themselves should probably only take a couple of floats when actually cloned, so this should still not take much in terms of memory
		}

		_cloneCount = 0;

		DebugBehaviour.Log("Animation Controller Awake NumAnimationTypes: " + System.Enum.GetValues(typeof(UnitData.UnitType)).Length + " Excluded Units: " + _excludedTypes.Length);
        // For example, 20 enum values minus these 6 exclusions give 14 slots, which the loop below
        // fills in enum order.
        _uniqueUnitCount = System.Enum.GetValues(typeof(UnitData.UnitType)).Length - _excludedTypes.Length;
		_bakedMeshes = new Mesh[_uniqueUnitCount][];
        _indexAlignedTypes = new UnitData.UnitType[_uniqueUnitCount];

        int index = 0;
        bool isExcluded = false;
        
        foreach (UnitData.UnitType type in System.Enum.GetValues(typeof(UnitData.UnitType)))
        {
            isExcluded = false;
            
            for (int i = 0; i < _excludedTypes.Length; i++)
            {
                if (_excludedTypes[i] == type)
                {
                    isExcluded = true;
                    break;
                }
            }

            if (!isExcluded)
            {
                _indexAlignedTypes[index++] = type;
            }
        }
	}
	
	public void ShutdownScene()
	{
        IsInitialized = false;

		DebugBehaviour.Log("Cleaning up Animation Controller...");	
		
		if (_bakedMeshes != null)
		{
			for (int w = 0; w < _bakedMeshes.Length; w++)
			{
				if (_bakedMeshes[w] != null)
				{
					for (int y = 0; y < _bakedMeshes[w].Length; y++)
					{
						if (_bakedMeshes[w][y] != null)
						{
                            Destroy(_bakedMeshes[w][y]);
							_bakedMeshes[w][y] = null;
						}
					}
					
					_bakedMeshes[w] = null;
				}
			}
		}

        _indexAlignedTypes = null;
		_bakedMeshes = null;
		ProgressChanged = null;
		Clones = null;
		
		// Forces a collection, then lets Unity unload assets that are no longer referenced now
		// that the mesh arrays are dropped.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

    public int ConvertUnitTypeIntoBakesMeshIndex(UnitData.UnitType unitID)
    {
        if (_indexAlignedTypes == null)
        {
            return -1;
        }

        for (int i = 0; i < _indexAlignedTypes.Length; i++)
        {
            if (_indexAlignedTypes[i] == unitID)
            {
                return i;
            }
        }

        return -1;
    }

    public IEnumerator CoroutineReadAnimationData(ICollection<UnitData.UnitType> typesToLoad)
    {
        // Loading runs once until ShutdownScene clears IsInitialized; _isReading blocks a second
        // start while this one is still yielding.
        if (IsInitialized || _isReading)
        {
            // Do Nothing
            yield break;
        }

        //special case bc peasants use three different weaker textures
        if (typesToLoad.Contains(UnitData.UnitType.Daqan_Peasant))
        {
            // The caller's own collection is edited: the peasant entry is replaced by three
            // animation-only types, so the collection must be writable.
            typesToLoad.Remove(UnitData.UnitType.Daqan_Peasant);
            typesToLoad.Add(UnitData.UnitType.AnimOnly_Peasant_1);
            typesToLoad.Add(UnitData.UnitType.AnimOnly_Peasant_2);
            typesToLoad.Add(UnitData.UnitType.AnimOnly_Peasant_3);
        }
        
        _isReading = true;

        foreach (UnitData.UnitType toLoadID in typesToLoad)
        {
            if (DoesUnitHaveAnimationData(toLoadID))
            {
                // Kelleran cavalry loads the Riverwatch rider's data instead, skipped when the
                // rider is already in the set so the data is not read twice.
                if (toLoadID == UnitData.UnitType.Daqan_KelleranCavalry)
                {
                    //same as the riverwatch rider - but different card art and guard flavored mechanics.  Don't load this too!
                    if (!typesToLoad.Contains(UnitData.UnitType.Daqan_RiverwatchRider))
                    {
                        AnimationBaker.ReadAnimationDataForUnit(UnitData.UnitType.Daqan_RiverwatchRider, _bakedMeshes);
                    }
                }
                else
                {
                    AnimationBaker.ReadAnimationDataForUnit(toLoadID, _bakedMeshes);
                }
            }
        }
        
        // LoadingFinished fires only after every mesh is optimized, and before _isReading is
        // cleared.
        yield return StartCoroutine(InitializeBakedMeshes());

        if (LoadingFinished != null) 
        {        
            LoadingFinished();
        }
        
        _isReading = false;
    }
	
	public void AddClone(MeshBakeClone clone)
	{
		// Clones are refused before loading completes, for unit types without animation data, and
		// when their mesh slot was never filled.
		if (!IsInitialized || clone == null || !DoesUnitHaveAnimationData(clone.UnitType) || _bakedMeshes[clone.UnitTypeIndex] == null)
		{
			return;
		}
		
		if(Clones.Length == _cloneCount)
		{
			// Capacity doubles, so the initial 64 slots become 128 when a 65th clone arrives.
			MeshBakeClone[] newList = new MeshBakeClone[Clones.Length * 2];
			Clones.CopyTo(newList, 0);
			Clones = newList;
		}

        // Each clone takes its loop length here, from the length of its unit's baked frame array.
        clone.MaxFrameCount = _bakedMeshes[clone.UnitTypeIndex].Length;
		Clones[_cloneCount] = clone;
		_cloneCount++;
	}
	
	public void RemoveClone(MeshBakeClone clone)
	{
		if (!IsInitialized || clone == null)
		{
			return;
		}
		
		int indexToRemove = -1;
		
		for (int i = 0; i < Clones.Length; i++)
		{
			if (Clones[i] == clone)
			{
				indexToRemove = i;
				break;
			}
		}
		
		if (indexToRemove > -1)
		{
			Clones[indexToRemove] = null;
			
			// Shifting later entries down keeps the live clones together at the front, which
			// Update's loop up to _cloneCount relies on.
			for(int i = indexToRemove+1; i <Clones.Length; i++)
			{
				Clones[i-1] = Clones[i];
			}
			
			Clones[Clones.Length-1] = null;
			_cloneCount--;
		}
	}
	
	public Mesh GetMeshForFrame(UnitData.UnitType type, int frameNum)
	{
		if(!DoesUnitHaveAnimationData(type)){return null;}
		
		// Kelleran cavalry reads the Riverwatch slot; frameNum must be within that unit's frame
		// array.
		int indexOfMeshArray = ConvertUnitTypeIntoBakesMeshIndex(type == UnitData.UnitType.Daqan_KelleranCavalry ? UnitData.UnitType.Daqan_RiverwatchRider : type);
		
		return _bakedMeshes[indexOfMeshArray][frameNum];
	}

	private IEnumerator InitializeBakedMeshes()
	{
		int count = 0;
		while(count < _uniqueUnitCount)
		{
			Mesh[] meshData = _bakedMeshes[count];
			
			if (meshData != null)
			{
                // One frame is yielded after each loaded unit, which spreads the Optimize calls
                // across frames.
                foreach (Mesh meshEntry in meshData)
                {
                    meshEntry.Optimize();
                }
				yield return null;
			}
			
			count++;
		}
		
		yield return null;
		
		IsInitialized = true;
	}
	
	private bool DoesUnitHaveAnimationData(UnitData.UnitType unitID)
	{
		// Map Kelleran Guard to Riverwatch's Animations as they're identical
		if (unitID == UnitData.UnitType.Daqan_KelleranCavalry)
		{
			// Kelleran cavalry has animation data exactly when the Riverwatch rider does.
			return DoesUnitHaveAnimationData(UnitData.UnitType.Daqan_RiverwatchRider);
		}
		
		for(int i = 0; i < _excludedTypes.Length;i++)
		{
			if(_excludedTypes[i] == unitID)
			{
				return false;
			}
		}
		
		return true;
	}
	
	private void Update()
	{
		if(!IsInitialized)
		{
			return;
		}

        float diff = Time.time - _lastDrawTime;
        // Together the two tests skip only when less than 1/60 s has passed. At 0.01 s, 0.01 +
        // 0.0167 < 0.0333, so the pass is skipped; at 0.02 s the sum is 0.0367 and the pass draws.
        if (diff < k30FPSDrawTime && diff + k60FPSDrawTime < k30FPSDrawTime)
        { 
            //we have not drawn our last frame yet, and this frame would overshoot (30fps), so we hold off until next frame
            return; 
        }

		MeshBakeClone clone;
		
		for(int i = 0; i < _cloneCount; i++)
		{
            clone = Clones[i];
			if (clone != null)
			{
                if (!clone.gameObject.activeSelf)
                {
                    continue;
                }
				
				if (!clone.gameObject.activeInHierarchy)
				{
					continue;
				}

				if (!clone.IsVisible)
				{
					continue;
				}
				
				// Each visible clone gets its current frame's shared mesh and then advances; with
				// 30 frames it shows frames 0 to 29 and wraps back to 0.
				clone.Filter.sharedMesh = _bakedMeshes[clone.UnitTypeIndex][clone.FrameCount];
				clone.FrameCount++;
				
				if(clone.FrameCount >= clone.MaxFrameCount)
				{
					clone.FrameCount = 0;
				}
			}
		}

        // The time is stamped even when no clone was drawn, so the throttle counts from every pass
        // that gets this far.
        _lastDrawTime = Time.time;
	}
}
