/*
 * Particle effect that plays its active child particle systems on Show, and on Hide stops them and
 * destroys itself one second later.
 */
using UnityEngine;

public class EffectPortal : EffectBase 
{
	public GameObject parentParticles;
	public string kPrefab = kPrefabResourcePath +"LorePortal";
	private ParticleSystem[] _systems;
	
	private void Awake()
	{
		_systems = GetComponentsInChildren<ParticleSystem>();
	}
	
	public void Show()
	{
		foreach(ParticleSystem curSystem in _systems)
		{
			curSystem.Play();
		}
	}
	
	public void Hide()
	{
		foreach(ParticleSystem curSystem in _systems)
		{
			if(curSystem != null)
				curSystem.Stop();
		}
		
		Destroy(this.gameObject, 1);
	}
}
