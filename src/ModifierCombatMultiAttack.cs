/*
 * Combat modifier that grants a unit extra attacks, plus static helpers that change a unit's
 * remaining attack count and tell whether the unit still has its ordinary attack left. The static
 * ModifierUsed flag is shared by all instances and is only stored here.
 */
using UnityEngine;

public class ModifierCombatMultiAttack : ModifierCombatBase
{
	private static bool _modifierTypeUsed = false;
	public static bool ModifierUsed
	{
		get { return _modifierTypeUsed; }
		set { _modifierTypeUsed = value; }
	}

	[SerializeField]
	private int _deltaAttacks;

	public int DeltaAttacks
	{
		get { return _deltaAttacks; }
		set
		{
			_deltaAttacks = value;
			// Setting sends ModifierAdded to the target again; the target must already be set.
			_target.ModifierAdded(this);
		}
	}

	public static new ModifierCombatMultiAttack Create(IModifierTarget newTarget, int newDeltaAttacks, IModifierSource newSource)
	{
		ModifierCombatMultiAttack newMod = newTarget.GetGameObject().AddComponent<ModifierCombatMultiAttack>();
		newMod._deltaAttacks = newDeltaAttacks;
		newMod._timing = ModifierTiming.CombatBegin;
		newMod.CombatSide = ModifierCombatType.WhenAttacker;
		newMod.Initialize(newSource);
		return newMod;
	}

	public bool CanUseMultiAttackFromHex(HexController hex)
	{
		UnitController unit = _target as UnitController;
		if (unit == null)
		{
			return false;
		}

		if (_deltaAttacks <= 0)
		{
			return false;
		}
		// Extra attacks from these two sources may be used only from the hex the unit stands on;
		// other sources allow any hex.
		if (_source is UnitAbilityDoubleShot || _source is CommandCardDarkenTheSkies)
		{
			return unit.CurrentHex == hex;
		}
		return true;
	}

	public static void ModifyAdditionalAttacks(UnitController unit, int deltaAttacks)
	{
		if (unit == null || deltaAttacks == 0)
		{
			return;
		}

		UnitActivation unitActivation = unit.Activation;
		if (unitActivation == null)
		{
			return;
		}

		unitActivation.AttacksRemaining += deltaAttacks;
	}
	public static bool HasPrimaryAttackLeft(UnitController unit)
	{
		if (unit == null)
		{
			return false;
		}

		UnitActivation unitActivation = unit.Activation;
		if (unitActivation == null)
		{
			return false;
		}

		// Example: 3 attacks remaining with modifiers adding 2 leaves 1, so true; with modifiers
		// adding 3 it leaves 0, so false.
		int addedAttacks = GetAllMultiAttackModCount(unit);
		return (unitActivation.AttacksRemaining - addedAttacks) > 0;
	}
	static int GetAllMultiAttackModCount(UnitController unit)
	{
		int attackCount = 0;
		// Blocked modifiers come back as null entries, which the loop skips.
		ModifierCombatMultiAttack[] mods = unit.GetModifiersFast<ModifierCombatMultiAttack>();

		if (mods == null)
		{
			return attackCount;
		}

		for (int i = 0; i < mods.Length; i++)
		{
			if (mods[i] != null)
			{
				attackCount += mods[i].DeltaAttacks;
			}
		}

		return attackCount;
	}
}
