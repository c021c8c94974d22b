/*
 * Modifier carrying line-of-sight flags that Create sets once and IgnoreFlags reads; it has no
 * behaviour of its own beyond the base.
 */
using UnityEngine;

public class ModifierIgnoreLineOfSight : ModifierBase {


	private LineOfSightFlags _ignoreFlags;

	public static ModifierIgnoreLineOfSight Create(IModifierTarget newTarget, LineOfSightFlags flags, IModifierSource newSource) {

		ModifierIgnoreLineOfSight newMod = newTarget.GetGameObject().AddComponent<ModifierIgnoreLineOfSight>();
		newMod._ignoreFlags = flags;
		newMod.Initialize(newSource);
		return newMod;
	}


	public LineOfSightFlags IgnoreFlags
	{
		get { return _ignoreFlags; }
	}
}
