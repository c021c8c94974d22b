/*
 * Marker modifier that adds nothing to the base; Create attaches it and registers it with the
 * target.
 */
using UnityEngine;

public class ModifierCraving : ModifierBase
{
	public static ModifierCraving Create( IModifierTarget newTarget, IModifierSource newSource)
	{
		ModifierCraving newMod = newTarget.GetGameObject().AddComponent< ModifierCraving>();

		newMod.Initialize(newSource);
		return newMod;
	}
}
