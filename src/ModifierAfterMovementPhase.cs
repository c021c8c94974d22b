using UnityEngine;

/// <summary>
/// Unlike the others this skips Initialize: it sets its target and source itself and tells the
/// target it was added.
/// </summary>
public class ModifierAfterMovementPhase : ModifierBase {


	public static ModifierAfterMovementPhase Create( IModifierTarget target, IModifierSource source ) {

		ModifierAfterMovementPhase mod = target.GetGameObject().AddComponent< ModifierAfterMovementPhase >();
		mod._target = target;
		mod._source = source;
		target.ModifierAdded(mod);
		return mod;
	}
}
