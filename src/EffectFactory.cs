/*
 * Builds effect objects from prefabs under Resources, forming each path from the EffectType name,
 * so BasicDamage gives Prefabs/Effects/BasicDamage. The Create overloads chain down to the one
 * taking a faction, which loads the prefab, instantiates it at a world position and stamps
 * MyFaction on its EffectBase. CreateGUI instead parents the prefab under the UI root, and
 * CoroutinePrewarmEffects spawns and discards a fixed set of effects over several frames before
 * warming all shaders.
 */
using UnityEngine;
using System.Collections;

public static class EffectFactory
{
    public const string kTag = "GameController";
	
	private const string kPrefabResourcePath = "Prefabs/Effects/";
	
	/// <summary>
	/// Spawns at the world origin.
	/// </summary>
	public static EffectBase Create(EffectType fxTypeID)
	{
		return Create(fxTypeID, Vector3.zero);
	}
	
	public static GameObject GetEffectPrefab(EffectType fxTypeID)
	{
		string prefabPath = GetPrefabResourcePathForEffect(fxTypeID);
		if(prefabPath == kPrefabResourcePath)
		{
			return null;
		}
		
		return Resources.Load<GameObject>(prefabPath);
	}
	
	public static EffectBase Create(EffectType fxTypeID, Vector3 worldPos)
	{
		if(GameController.Instance.CurrentPlayer != null)
			return Create(fxTypeID, worldPos, GameController.Instance.CurrentPlayer.Data.Faction);
		
		return Create(fxTypeID, worldPos, Faction.Daqan);
	}
	
	public static EffectBase CreateGUI(EffectType fxTypeID, Vector3 worldPos)
	{
		string prefabPath = GetPrefabResourcePathForEffect(fxTypeID);
		if(prefabPath == kPrefabResourcePath)
		{
			return null;
		}
		
		GameObject effectObj = Resources.Load<GameObject>(prefabPath);
        // NGUITools.AddChild places the instance under the UI root; MyFaction is not assigned
        // here, so it keeps the prefab's value.
        GameObject newObj = NGUITools.AddChild(GameUIManager.Instance.RootUI.gameObject, effectObj);
        newObj.transform.position = worldPos;
        return newObj.GetComponent<EffectBase>();
	}
	
	public static EffectBase Create(EffectType fxTypeID, Vector3 worldPos, Faction effectFaction)
	{
		string prefabPath = GetPrefabResourcePathForEffect(fxTypeID);
		if(prefabPath == kPrefabResourcePath)
		{
			return null;
		}
		
		GameObject effectObj = Resources.Load<GameObject>(prefabPath);
		if(effectObj == null)
		{
			// Logged rather than thrown, so callers must handle a null result.
			DebugBehaviour.LogWarning("EffectFactory Unable to create effect for type ID: " + fxTypeID);
			return null;
		}
		
		GameObject newObj = Object.Instantiate(effectObj, worldPos, Quaternion.identity) as GameObject;
		EffectBase newEffect = newObj.GetComponent<EffectBase>();
		// Assigned right after instantiation and before Start begins the display coroutine, so
		// subclasses that pick colours by faction read the right value.
		newEffect.MyFaction = effectFaction;
		return newEffect;
	}
	
	public static IEnumerator CoroutinePrewarmEffects()
	{
		// take turns showing and hiding effects across several frames to try and tax the GPU as little as possible
		CreateDestroyEffect(EffectType.BasicDamage);
		CreateDestroyEffect(EffectType.Craving);
		CreateDestroyEffect(EffectType.CommandUnit);
		yield return null;
		
		CreateDestroyEffect(EffectType.CrushingBlow);
		CreateDestroyEffect(EffectType.Doubleshot);
		CreateDestroyEffect(EffectType.EmptyText);
		yield return null;
		
		CreateDestroyEffect(EffectType.Flanked);
		CreateDestroyEffect(EffectType.Flying);
		CreateDestroyEffect(EffectType.ForestCombat);
		CreateDestroyEffect(EffectType.ForestEnter);
		yield return null;
		
		CreateDestroyEffect(EffectType.Frenzy);
		CreateDestroyEffect(EffectType.FrenzyDeath);
		CreateDestroyEffect(EffectType.FrenzyDeathEnemy);
		CreateDestroyEffect(EffectType.GoalHex);
		yield return null;
		
		CreateDestroyEffect(EffectType.Immovable);
		CreateDestroyEffect(EffectType.Mobility);
		CreateDestroyEffect(EffectType.PipLoreBG);
		CreateDestroyEffect(EffectType.PipLoreGain);
		yield return null;
		
		CreateDestroyEffect(EffectType.PoisonDamage);
		CreateDestroyEffect(EffectType.PoisonStart);
		CreateDestroyEffect(EffectType.PoisonStatus);
		CreateDestroyEffect(EffectType.Pursue);
		yield return null;
		
		CreateDestroyEffect(EffectType.Rage);
		CreateDestroyEffect(EffectType.RangeIndicator);
		CreateDestroyEffect(EffectType.RetreatPinned);
		CreateDestroyEffect(EffectType.RetreatSupported);
		yield return null;
		
		CreateDestroyEffect(EffectType.RuneGolemDeath);
		CreateDestroyEffect(EffectType.StunnedStatus);
		CreateDestroyEffect(EffectType.StunningBlow);
		CreateDestroyEffect(EffectType.StunStart);
		yield return null;
		
		CreateDestroyEffect(EffectType.Terrify);
		CreateDestroyEffect(EffectType.UthukSummon);
		CreateDestroyEffect(EffectType.Vigilant);
		CreateDestroyEffect(EffectType.ViperBite);
		CreateDestroyEffect(EffectType.VPGained);
		
		// Runs after the last batch exists, loading every shader so first real use does not stall.
		Shader.WarmupAllShaders();
	}
	
	private static void CreateDestroyEffect(EffectType type)
	{
		EffectBase effectToPrewarm = EffectFactory.Create(type, Vector3.zero);
		if(effectToPrewarm != null)
		{
			// Destroy is delayed one second, so each prewarmed instance stays in the scene that
			// long before removal.
			Object.Destroy(effectToPrewarm.gameObject, 1.0f);
		}
	}
	
	public static string GetPrefabResourcePathForEffect(EffectType typeToLoad)
	{
		// Only builds the string; whether a prefab exists there shows up when Resources.Load
		// returns null.
		string pathResult = kPrefabResourcePath + typeToLoad.ToString();
		return pathResult;
	}
}
