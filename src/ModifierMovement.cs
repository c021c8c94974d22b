/*
 * Modifier that changes a unit's movement: a delta, a maximum that defaults to -1, a flag to
 * ignore movement rules, and optionally a replacement for the move itself. When
 * overrideMoveAnimation is set, Create keeps the source as an IOverrideMovement, and
 * OverridesMovement and CoroutineShowMovement hand off to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModifierMovement : ModifierBase
{
	[SerializeField]
	private int _movementDelta;
	public int MovementDelta
	{
		get { return _movementDelta; }
	}

	[SerializeField]
	private int _movementMax = -1;
	public int MovementMax
	{
		get { return _movementMax; }
	}

	[SerializeField]
	private bool _ignoreRules;
	public bool IgnoreMovementRules
	{
		get { return _ignoreRules; }
	}

	[SerializeField]
	private bool _overrideMovement;
	public bool OverridesMovementAnimation
	{
		get { return _overrideMovement; }
	}

	IOverrideMovement _movementSource;
	public bool OverridesMovement(HexController hexSource, HexController hexDestination)
	{
		// The flag is checked first, so the source is consulted only for modifiers created with
		// overriding on.
		return _overrideMovement && _movementSource.OverridesMovement(hexSource, hexDestination);
	}

	public static ModifierMovement Create(IModifierTarget newTarget, int movementDelta, int movementMax, bool ignoreMoveRules, bool overrideMoveAnimation, IModifierSource newSource)
	{
		ModifierMovement newMod = newTarget.GetGameObject().AddComponent<ModifierMovement>();
		newMod._movementDelta = movementDelta;
		newMod._movementMax = movementMax;
		newMod._ignoreRules = ignoreMoveRules;
		newMod._overrideMovement = overrideMoveAnimation;
		if (overrideMoveAnimation)
		{
			newMod._movementSource = newSource as IOverrideMovement;
		}

		newMod.Initialize(newSource);
		return newMod;
	}

	public IEnumerator CoroutineShowMovement(UnitController unitToMove, HexController destinationHex)
	{
		return _movementSource.CoroutineOverrideMovement(unitToMove, destinationHex);
	}
}
