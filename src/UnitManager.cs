/*
 * Keeps a single scene-wide registry of unit controllers and exposes it through static wrappers
 * that forward to the one live instance, returning null or doing nothing when there is none. Units
 * enter through AddUnit, move to a dead list through RemoveUnit, and are destroyed over the
 * network only when CleanupDeadUnitObjects runs. Two coroutines spread their work across frames:
 * one gathers every unit type each player uses and reloads that player's materials for it, the
 * other preloads temporary units and their icon textures, which ClearTempUnitsCache later
 * releases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UnitMaterials))]
[RequireComponent(typeof(AnimationController))]
public class UnitManager : MonoBehaviour
{
    public const string kTag = "UnitManager";

    /// <summary>
    /// Parent under which temporary cached units are placed; destroyed by
    /// PerformClearTempUnitsCache.
    /// </summary>
    [SerializeField] private Transform                              _tempUnitsTransform;
    [SerializeField] private List<UnitController>                   _allUnits = new List<UnitController>();
    /// <summary>
    /// Units removed from play but not yet destroyed; emptied by PerformCleanupDeadUnitObjects.
    /// </summary>
    [SerializeField] private List<UnitController>                   _deadUnits = new List<UnitController>();

    private UnitMaterials                                           _unitMats;
    private AnimationController                                     _unitAnims;
    /// <summary>
    /// Maps a player ID to the set of unit types whose materials that player needs.
    /// </summary>
    private Dictionary<int, HashSet<UnitData.UnitType>>             _unitTypesForPlayer = new Dictionary<int, HashSet<UnitData.UnitType>>();
    /// <summary>
    /// Icon textures loaded for the local player's temporary units, kept so they can be unloaded
    /// later.
    /// </summary>
    private List<Texture>                                           _cachedTempUnitTextures = new List<Texture>();
    private List<UnitController>                                    _cachedTempUnitsNew = new List<UnitController>(16);

    private static UnitManager _instance = null;
    public static UnitMaterials UnitMats { get { return _instance != null ? _instance._unitMats : null; } }
    /// <summary>
    /// Returns null when no instance exists and also after ClearTempUnitsCache has run.
    /// </summary>
    public static List<UnitController> CachedTempUnits { get { return _instance != null ? _instance._cachedTempUnitsNew : null; } }

    private void Awake()
    {
        // A second manager destroys its own GameObject and returns before touching _instance, so
        // the first one stays registered.
        if (_instance != null && _instance != this)
        {
            DebugBehaviour.Log("Duplicate UnitManager Detected destroying");
            Destroy(gameObject);
            return;
        }

        _instance = this;

        _unitMats = GetComponent<UnitMaterials>();
        _unitAnims = GetComponent<AnimationController>();

        // Starts each new instance with an empty unit list, dropping any entries serialized into
        // the scene.
        _allUnits.Clear();
    }

    private void OnDestroy()
    {
        if (_allUnits != null)
        {
            _allUnits.Clear();
            _allUnits = null;
        }

        if (_deadUnits != null)
        {
            _deadUnits.Clear();
            _deadUnits = null;
        }

        if (_unitTypesForPlayer != null)
        {
            _unitTypesForPlayer.Clear();
            _unitTypesForPlayer = null;
        }

        if (_cachedTempUnitTextures != null)
        {
            _cachedTempUnitTextures.Clear();
            _cachedTempUnitTextures = null;
        }

        if (_cachedTempUnitsNew != null)
        {
            _cachedTempUnitsNew.Clear();
            _cachedTempUnitsNew = null;
        }

        // Clears the static only if it still points here, so destroying a rejected duplicate
        // leaves the live manager registered.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public static void ShutdownScene()
    {
        if (_instance != null)
        {
            _instance.PerformShutdownScene();
        }
    }

    private void PerformShutdownScene()
    {
        if (_unitMats != null)
        {
            _unitMats.ShutdownScene();
        }

        if (_unitAnims != null)
        {
            _unitAnims.ShutdownScene();
        }
    }

    public static void NetCreateUnit(UnitData.UnitType type, int playerID, int hexIndex1D)
    {
        // Network creation takes the prefab path for the type, the owning player and the flattened
        // hex index where the unit is placed.
        NetworkController.CreateEx(NetworkLookups.GameObject.NetObj_Unit, true,                 
                                UnitController.GetUnitPrefabResourcePath(type),     
                                playerID,                                           
                                hexIndex1D);
    }

    public static UnitController FindUnitWithID(uint idToFind)
    {
        return _instance != null ? _instance.PerformFindUnitWithID(idToFind) : null;
    }

    private UnitController PerformFindUnitWithID(uint idToFind)
    {
        for (int i = 0; i < _allUnits.Count; ++i)
        {
            // A linear search; entries whose objects were destroyed compare equal to null in Unity
            // and are skipped.
            if (_allUnits[i] != null && _allUnits[i].UID == idToFind)
            {
                return _allUnits[i];
            }
        }

        return null;
    }

    public static IEnumerator CoroutineInitializeUsedUnitTypes()
    {
        if (_instance == null)
        {
            yield break;
        }

        yield return _instance.StartCoroutine(_instance.CoroutinePerformInitializeUsedUnitTypes());
    }

    private IEnumerator CoroutinePerformInitializeUsedUnitTypes()
    {
        UnitController[] allUnits = FindObjectsOfType<UnitController>();

        for (int i = 0; i < allUnits.Length; ++i)
        {
            UnitController curUnit = allUnits[i];

            if (curUnit != null)
            {
                AddUsedUnitTypeForPlayer(curUnit.UnitData.UnitID, curUnit.UnitData.PlayerID);
            }

            // Yields one frame per scene unit, so the pass takes at least as many frames as there
            // are units.
            yield return null;
        }

        for (int i = 0; i < GameController.CurrentGameState.PlayerList.Count; ++i)
        {
            PlayerData curPlayer = GameController.CurrentGameState.PlayerList[i];

            if (curPlayer == null || curPlayer.ArmyData == null)
            {
                continue;
            }

            // Army units are included even without a scene instance so their materials are ready
            // before they appear.
            for (int j = 0; j < curPlayer.ArmyData.KnownArmyUnits.Count; ++j)
            {
                PlayerArmyUnit unit = curPlayer.ArmyData.KnownArmyUnits[j];

                if (unit != null)
                {
                    AddUsedUnitTypeForPlayer(unit.UnitType, unit.PlayerID);
                }
                else
                {
                    DebugBehaviour.LogError("Found KnownArmyUnit: " + j + " Player: " + curPlayer + " that is null");
                }
            }
        }

        // Enumerates a copy of the dictionary's entries, so the outer loop does not hold a live
        // dictionary enumerator across the yields below.
        List<KeyValuePair<int, HashSet<UnitData.UnitType>>> allTypesForPlayers = new List<KeyValuePair<int, HashSet<UnitData.UnitType>>>(_unitTypesForPlayer);

        for (int i = 0; i < allTypesForPlayers.Count; ++i)
        {
            HashSet<UnitData.UnitType> curPlayerTypes = allTypesForPlayers[i].Value;
            int curPlayerID = allTypesForPlayers[i].Key;

            // The dictionary key is the player ID; it is passed to the material reload as the
            // player argument.
            yield return null;

            foreach (UnitData.UnitType curType in curPlayerTypes)
            {
                // Waits for each type's material reload to finish before starting the next.
                yield return _unitMats.ReloadMaterialsForUnitTypeCoroutine(curType, curPlayerID);
            }
        }
    }

    // Used for both Army and Units added players don't need to know about specific instances just have the correct materials available
    private void AddUsedUnitTypeForPlayer(UnitData.UnitType unitID, int playerID)
    {
        if (!_unitTypesForPlayer.ContainsKey(playerID))
        {
            // Creates the player's set on first use; a HashSet keeps each unit type once per
            // player.
            _unitTypesForPlayer.Add(playerID, new HashSet<UnitData.UnitType>());
        }

        HashSet<UnitData.UnitType> playerUnitTypes = _unitTypesForPlayer[playerID];

        playerUnitTypes.AddUniqueItem(unitID);
    }

    public static void AddUnit(UnitController unitToAdd)
    {
        if (_instance != null)
        {
            _instance.PerformAddUnit(unitToAdd);
        }
    }

    private void PerformAddUnit(UnitController unitToAdd)
    {
        // Duplicate adds are logged and ignored, so a unit appears in _allUnits at most once.
        if (_allUnits.Contains(unitToAdd))
        {
            DebugBehaviour.Log("Attempting to add unit that was already added");
            return;
        }

        _allUnits.Add(unitToAdd);
    }

    public static void RemoveUnit(UnitController unitToRemove)
    {
        if (_instance != null)
        {
            _instance.PerformRemoveUnit(unitToRemove);
        }
    }

    private void PerformRemoveUnit(UnitController unitToRemove)
    {
        // Moves the unit to _deadUnits instead of destroying it, so its object survives until the
        // next cleanup.
        _allUnits.Remove(unitToRemove);
        _deadUnits.Add(unitToRemove);
    }
    
    public static HashSet<UnitController> FindUnits(Predicate<UnitController> searchFunc)
    {
        return _instance != null ? _instance.PerformFindUnits(searchFunc) : null;
    }

    private HashSet<UnitController> PerformFindUnits(Predicate<UnitController> searchFunc)
    {
        // Stays null when nothing matches, so callers get null rather than an empty set for both
        // no match and no instance.
        HashSet<UnitController> foundUnits = null;

        for (int i = 0; i < _allUnits.Count; ++i)
        {
            if (_allUnits[i] != null && searchFunc(_allUnits[i]))
            {
                if (foundUnits == null)
                {
                    foundUnits = new HashSet<UnitController>();
                }

                foundUnits.Add(_allUnits[i]);
            }
        }

        return foundUnits;
    }

    public static void CleanupDeadUnitObjects()
    {
        if (_instance != null)
        {
            _instance.PerformCleanupDeadUnitObjects();
        }
    }

    private void PerformCleanupDeadUnitObjects()
    {
        for (int i = 0; i < _deadUnits.Count; ++i)
        {
            if (_deadUnits[i] != null)
            {
                DebugBehaviour.Log("Destroying " + _deadUnits[i].gameObject);

                // Destruction goes through NetworkController so the removal reaches the network
                // and not just the local scene.
                NetworkController.Destroy(_deadUnits[i].gameObject);
            }
        }

        // Drops entries whose objects are already gone; units moved to _deadUnits were taken out
        // of this list by PerformRemoveUnit.
        _allUnits.RemoveAll(unit => unit == null);

        _deadUnits.Clear();
    }

    public static IEnumerator CoroutineCacheTempUnits(IEnumerable<UnitData.UnitType> tempUnitTypes, PlayerController player)
    {
        if (_instance == null)
        {
            yield break;
        }

        yield return _instance.StartCoroutine(_instance.CoroutinePerformCacheTempUnits(tempUnitTypes, player));
    }

    private IEnumerator CoroutinePerformCacheTempUnits(IEnumerable<UnitData.UnitType> tempUnitTypes, PlayerController player)
    {
        // A null type list or player ends the coroutine without caching anything.
        if (tempUnitTypes == null || player == null)
        {
            yield break;
        }

        GameObject curPrefab = null;
        UnitController curUnit = null;
        Texture curTexture = null;

        int playerId = player.Data.ID;
        bool isLocalPlayer = player.IsLocalPlayer;

        foreach(UnitData.UnitType unitType in tempUnitTypes)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>(UnitController.GetUnitPrefabResourcePath(unitType));

            // Waits for the asynchronous load; a missing prefab leaves request.asset null and the
            // type is skipped after an error log.
            yield return request;

            curPrefab = request.asset as GameObject;

            if (curPrefab == null)
            {
                DebugBehaviour.LogError("Failed to load " + unitType);
                continue;
            }
            
            curUnit = UnitController.CreateUnit(curPrefab, playerId);

            if (curUnit == null)
            {
                DebugBehaviour.LogError("Unable to create unit: " + unitType);
                continue;
            }

            // Each temporary unit sits at the origin of the shared temp parent, where
            // PerformClearTempUnitsCache can destroy them all at once.
            curUnit.transform.parent = _tempUnitsTransform;
            curUnit.transform.localPosition = Vector3.zero;

            yield return null; // This wait is necessary to allow anim controllers to spawn their ghosts

            // Icon textures are loaded only for the local player; units for other players are
            // cached without one.
            if (isLocalPlayer)
            {
                // For Daqan_Roc this loads "Textures/Units/Icons/Circle/Daqan_Roc_circle".
                curTexture = Resources.Load<Texture>("Textures/" + UnitData.GetCircleIconResourceForUnitType(unitType));

                yield return null;

                if (curTexture == null)
                {
                    DebugBehaviour.LogWarning("Unable to locate unit texture: " + unitType);
                }
                else
                {
                    _cachedTempUnitTextures.Add(curTexture);
                }
            }

            // Every unit created successfully is cached, whether or not its icon was found.
            _cachedTempUnitsNew.Add(curUnit);
        }
    }

    public static void ClearTempUnitsCache()
    {
        if (_instance != null)
        {
            _instance.PerformClearTempUnitsCache();
        }
    }

    private void PerformClearTempUnitsCache()
    {
        _cachedTempUnitsNew.Clear(); // Assume Death has already been called

        for (int i = 0; i < _cachedTempUnitTextures.Count; ++i)
        {
            // Releases each cached icon texture from memory before the list is dropped.
            Resources.UnloadAsset(_cachedTempUnitTextures[i]);
        }

        _cachedTempUnitTextures.Clear();

        _cachedTempUnitsNew = null;
        _cachedTempUnitTextures = null;

        // Destroying the temp parent also destroys every cached unit still parented under it.
        Destroy(_tempUnitsTransform.gameObject);
    }
}
