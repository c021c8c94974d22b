/*
 * Marker modifier with Invalid timing; unlike the other factories, Create returns null without
 * adding anything when the target or its game object is missing.
 */
using UnityEngine;

public class ModifierStatDummy : ModifierBase {
	public static ModifierStatDummy Create(IModifierTarget target, IModifierSource newSource)
	{
		if (target == null)
		{
			return null;
		}

		GameObject targetGameObject = target.GetGameObject();
		if (targetGameObject == null)
		{
			return null;
		}

		ModifierStatDummy dummy = targetGameObject.AddComponent<ModifierStatDummy>();
		dummy._timing = ModifierTiming.Invalid;
		dummy.Initialize(newSource);
		return dummy;
	}
}
