/*
 * Modifier carrying a mobility level that Create sets once and MobilityLevel reads; it adds no
 * behaviour to the base.
 */
using UnityEngine;

public class ModifierMobility : ModifierBase {

	[SerializeField]
	private int _mobileLevel;

	public int MobilityLevel
	{
		get { return _mobileLevel; }
	}

	public static ModifierMobility Create( IModifierTarget newTarget, int mobileLevel, IModifierSource newSource )
	{
		ModifierMobility newMod = newTarget.GetGameObject().AddComponent<ModifierMobility>();
		newMod._mobileLevel = mobileLevel;
		newMod.Initialize( newSource );
		return newMod;
	}
}
