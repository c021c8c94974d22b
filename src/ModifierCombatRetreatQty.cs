/*
 * Defender-side modifier at Retreat timing that changes how many retreats a combat imposes and
 * uses up its delta as it is applied. ApplyRetreatModification resets the per-combat record, then
 * cancels up to -delta retreats or adds the whole positive delta, and reduces the stored delta by
 * what it used.
 */
using UnityEngine;

public class ModifierCombatRetreatQty : ModifierCombatBase
{
	public int _deltaRetreats;
	public int DeltaRetreats
	{
		get { return _deltaRetreats; }
		set
		{
			_deltaRetreats = value;
			_target.ModifierAdded(this);
		}
	}

	int _appliedRetreatsThisCombat;
	public int AppliedRetreatsThisCombat
	{
		get { return _appliedRetreatsThisCombat; }
	}

	bool _hadEffect;
	public bool HadEffect
	{
		get { return _hadEffect; }
	}

	public static new ModifierCombatRetreatQty Create(IModifierTarget newTarget, int deltaRetreats, IModifierSource newSource)
	{
		ModifierCombatRetreatQty newMod = newTarget.GetGameObject().AddComponent<ModifierCombatRetreatQty>();
		newMod._deltaRetreats = deltaRetreats;
		newMod.CombatSide = ModifierCombatType.WhenDefender;
		newMod._timing = ModifierTiming.Retreat;

		newMod.Initialize(newSource);
		return newMod;
	}

	public int ApplyRetreatModification(int startRetreats)
	{
		_hadEffect = false;
		_appliedRetreatsThisCombat = 0;
		if (_deltaRetreats == 0 || startRetreats == 0)
		{
			return startRetreats;
		}

		// If there are negative associated retreats with this mod
		if (_deltaRetreats < 0)
		{
			_hadEffect = true;
			// Example: delta -3 against 2 retreats applies 2, returns 0 and leaves delta -1 for a
			// later combat.
			_appliedRetreatsThisCombat = Mathf.Min(startRetreats, -_deltaRetreats);
			_deltaRetreats += _appliedRetreatsThisCombat;
			return startRetreats - _appliedRetreatsThisCombat;
		}

		_hadEffect = true;
		_appliedRetreatsThisCombat = _deltaRetreats;
		_deltaRetreats = 0;
		return startRetreats + _appliedRetreatsThisCombat;
	}
}
