/*
 * Marker modifier that adds nothing to the base; Create attaches it and registers it with the
 * target.
 */
using UnityEngine;

public class ModifierMassive : ModifierBase {


	public static ModifierMassive Create(IModifierTarget newTarget, IModifierSource newSource)
	{
		ModifierMassive newMod = newTarget.GetGameObject().AddComponent<ModifierMassive>();

		newMod.Initialize(newSource);
		return newMod;
	}
}
