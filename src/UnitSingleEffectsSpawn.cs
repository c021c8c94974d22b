/*
 * Spawns effects at a unit's marked transforms through EffectFactory, so they take the current
 * player's faction; the hit and special spawners do nothing when their point is missing, and
 * caller-chosen types are skipped when Invalid.
 */
using UnityEngine;

public class UnitSingleEffectsSpawn : MonoBehaviour 
{
	public Transform DeathParticleSpawn;
	public Transform HitParticleSpawn;
	public Transform SpecialParticleSpawn;
	
	public void Start()
	{
		if(SpecialParticleSpawn == null)
		{
			// Special effects fall back to the hit point when no special point is assigned.
			SpecialParticleSpawn = HitParticleSpawn;
		}
	}
	
	public void SpawnDeathParticles()
	{
	}
	
	public void SpawnHitParticles()
	{
		if(HitParticleSpawn != null)
		{
			EffectFactory.Create(EffectType.BasicDamage, HitParticleSpawn.position);
		}
	}
	
	public void SpawnCustomHitParticles(EffectType effectType)
	{
		// EffectType.Invalid means no effect to spawn.
		if(HitParticleSpawn != null && effectType != EffectType.Invalid)
		{
			EffectFactory.Create(effectType, HitParticleSpawn.position);
		}
	}
	
	public void SpawnSpecialParticles(EffectType effectType)
	{
		if(effectType != EffectType.Invalid && SpecialParticleSpawn != null)
		{
			EffectFactory.Create(effectType, SpecialParticleSpawn.position);
		}
	}
}
