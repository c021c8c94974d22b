/*
 * Awake collects all child particle systems, inactive ones included; Start applies the serialized
 * colour as their start colour, and setting TintColor later stores it and reapplies it
 * immediately.
 */
using UnityEngine;

/// <summary>
/// Simple class that allows per-system tinting of a particle effect.
/// </summary>
public class EffectColorTinter : MonoBehaviour 
{
	private ParticleSystem[] _cachedParticleSystems;
	
	[SerializeField] 
	private Color _color;
	public Color TintColor
	{ 
		get 
		{
			return _color;
		} 
		set
		{
			_color = value;
			
			ColorParticleSystems(_cachedParticleSystems, value);
		} 
	}	
	
	private void Awake()
	{
		_cachedParticleSystems = GetComponentsInChildren<ParticleSystem>(true);
	}
	
	private void Start()
	{
		ColorParticleSystems(_cachedParticleSystems, _color);
	}
	
	private static void ColorParticleSystems(ParticleSystem[] particleSystems, Color colorToTint)
	{
		// The array is null until Awake runs, so setting TintColor before that only stores the
		// value.
		if(particleSystems != null)
		{
			for(int i = 0; i < particleSystems.Length; ++i)
			{
				particleSystems[i].startColor = colorToTint;
			}
		}
	}
}
