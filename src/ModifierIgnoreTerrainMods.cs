using System;
using UnityEngine;

/// <summary>
/// Blocker that suppresses modifiers whose source is building or forest terrain, chosen by flag,
/// with All covering both. Each terrain check needs both the source type and its flag, so a
/// Forest-only mask leaves building modifiers active. Modifiers that are already blocked are never
/// claimed.
/// </summary>
public class ModifierIgnoreTerrainMods : ModifierBlockerBase
{
	[Flags]
	public enum TerrainTypeFlags
	{
		Building = 1,
		Forest = 2,
		All = Building | Forest,
	}

	[SerializeField]
	private TerrainTypeFlags _ignoredTerrain;

	public static ModifierIgnoreTerrainMods Create(IModifierTarget newTarget, TerrainTypeFlags terrainFlags, IModifierSource newSource)
	{
		ModifierIgnoreTerrainMods newMod = newTarget.GetGameObject().AddComponent<ModifierIgnoreTerrainMods>();
		newMod._ignoredTerrain = terrainFlags;

		newMod.Initialize(newSource);
		return newMod;
	}

	protected override bool PreventModifier(ModifierBase other)
	{
		if (other.Blocked)
		{
			return false;
		}

		if (other.Source is TerrainBuilding && BlocksTerrain(TerrainTypeFlags.Building))
		{
			return true;
		}

		if (other.Source is TerrainForest && BlocksTerrain(TerrainTypeFlags.Forest))
		{
			return true;
		}

		return false;
	}

	bool BlocksTerrain(TerrainTypeFlags flag)
	{
		return (_ignoredTerrain & flag) != 0;
	}
}
