using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data the whole game shares, made on first use: the unit data of every unit type, read from the
/// type's unit prefab.
/// </summary>
public class GameGlobals
{
	private static GameGlobals _instance;

	private readonly Dictionary<UnitData.UnitType, UnitData> _unitDataMap = new Dictionary<UnitData.UnitType, UnitData>();

	public static GameGlobals Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameGlobals();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Holds every unit type; a type without a unit prefab (or without unit data on it) maps to null.
	/// </summary>
	public Dictionary<UnitData.UnitType, UnitData> UnitDataMap
	{
		get { return _unitDataMap; }
	}

	private GameGlobals()
	{
		foreach (UnitData.UnitType type in Enum.GetValues(typeof(UnitData.UnitType)))
		{
			GameObject prefab = Resources.Load<GameObject>(UnitController.GetUnitPrefabResourcePath(type));
			_unitDataMap[type] = (prefab != null) ? prefab.GetComponentInChildren<UnitData>() : null;
		}
	}
}
