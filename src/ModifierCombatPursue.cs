/*
 * Holds a pursuit level, 1 unless Create sets another; Create leaves the inherited combat side and
 * timing at their defaults.
 */
using UnityEngine;

public class ModifierCombatPursue : ModifierCombatBase
{
	private int _pursueLevel = 1;
	public int PursuitLevel
	{
		get { return _pursueLevel; }
	}

	public static ModifierCombatPursue Create(IModifierTarget newTarget, int pursueLevel, IModifierSource newSource)
	{
		ModifierCombatPursue newMod = newTarget.GetGameObject().AddComponent<ModifierCombatPursue>();
		newMod._pursueLevel = pursueLevel;

		newMod.Initialize(newSource);
		return newMod;
	}
}
