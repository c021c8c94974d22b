/*
 * Keeps one UnitMaterialSet per unit type and player and returns its materials by MaterialType.
 * CoroutineInitializeMaterials fills the list one type per frame and sets IsInitialized when it
 * finishes. ReloadMaterialsForUnitTypeCoroutine swaps in a freshly built set for one type and
 * player. ShutdownScene, which OnDestroy also runs, unloads every set and the dissolve texture,
 * nulls the list and drops the shader references, so later lookups return null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class UnitMaterials : MonoBehaviour {

	public enum MaterialType {
		Normal,
		Dissolve,
		Selection,
		Transparent,
		Outline,
	}

	public Shader ShaderNormal;
	public Shader ShaderDissolve;
	public Shader ShaderOutline;
	public Shader ShaderSelection3D;
	public Shader ShaderTransparent;
	public Shader ShaderNormalCutout;
	public Shader ShaderDissolveCutout;
	public Shader ShaderSelectionCutout3D;
	public Shader ShaderTransparentCutout;
    public Texture2D TexDissolve;

	private bool _initialized = false;
	private List<UnitMaterialSet> _unitMaterialSets = new List<UnitMaterialSet>();

	public bool IsInitialized {
		get { return _initialized; }
	}

	private void OnDestroy() {
		ShutdownScene();
	}

	/// <summary>
	/// Scans the list in order and returns the first set that matches both type and player, so if a
	/// pair was added twice the earlier set wins. It logs and returns null when nothing matches, or
	/// after ShutdownScene has nulled the list.
	/// </summary>
	public Material[] GetSharedMaterialsForUnitTypeAndPlayer(UnitData.UnitType typeID, int playerID, MaterialType matType) {

		UnitMaterialSet materialSet = null;
		if (_unitMaterialSets != null) {
			for(int i = 0;i < _unitMaterialSets.Count; ++i) {
				materialSet = _unitMaterialSets[i];
				if (materialSet == null) {
					continue;
				}

				if (materialSet.UnitTypeID == typeID &&
				    materialSet.PlayerID == playerID) {
						return materialSet.GetMaterialsForType(matType);
				}
			}
		}

        DebugBehaviour.Log("Unable to locate material set for Type: " + typeID + " Player: " + playerID + " MatType: " + matType);
        return null;
	}

	public void ShutdownScene() {
		if (TexDissolve != null) {
			Resources.UnloadAsset(TexDissolve);
			TexDissolve = null;
		}

		if (_unitMaterialSets != null) {
			foreach (UnitMaterialSet matSet in _unitMaterialSets) {
				matSet.UnloadMaterials();
			}

			_unitMaterialSets.Clear();
			_unitMaterialSets = null;
		}

		//*******************************************************
		//Clear shaders
		ShaderNormal = null;
		ShaderDissolve = null;
		ShaderOutline = null;
		ShaderSelection3D = null;
		ShaderTransparent = null;
		ShaderNormalCutout = null;
		ShaderDissolveCutout = null;
		ShaderSelectionCutout3D = null;
		ShaderTransparentCutout = null;
	}

	/// <summary>
	/// The query is deferred, so UnitDataMap is read as each type is reached, one type per frame,
	/// and types whose entry is null get no set. IsInitialized turns true only after the last type,
	/// and a second run for the same player appends duplicate sets.
	/// </summary>
	public IEnumerator CoroutineInitializeMaterials(IEnumerable<UnitData.UnitType> types, int playerID, PlayerData.PlayerColor color) {

		var yieldTime = new WaitForSeconds(0);
		var unitTypes = from type in types
					where GameGlobals.Instance.UnitDataMap[type] != null
						select type;
			
		foreach(var curType in unitTypes) {
			_unitMaterialSets.Add(new UnitMaterialSet(curType, playerID, color));
			yield return yieldTime;
		}

		_initialized = true;
	}

	/// <summary>
	/// Builds the type's set for the player again from the player's current color, replacing the
	/// old one; yield on the returned coroutine to wait for it.
	/// </summary>
	public Coroutine ReloadMaterialsForUnitTypeCoroutine(UnitData.UnitType typeID, int playerID) {
		return StartCoroutine(CoroutineReloadMaterialsForUnitType(typeID, playerID));
	}

	private IEnumerator CoroutineReloadMaterialsForUnitType(UnitData.UnitType typeID, int playerID) {
		// The new set is built before the old one is removed, so if construction throws, the old
		// set stays in place.
		UnitMaterialSet newSet = new UnitMaterialSet(typeID, playerID, GameController.Instance.GetPlayerForID(playerID).Data.Color);
		RemoveMaterialSet(typeID, playerID);
		_unitMaterialSets.Add(newSet);
		// One type per frame, as in CoroutineInitializeMaterials.
		yield return null;
	}

	protected void RemoveMaterialSet(UnitData.UnitType typeToRemove, int playerID) {
		_unitMaterialSets.RemoveAll(matSet => matSet.PlayerID == playerID && matSet.UnitTypeID == typeToRemove);
	}
}
