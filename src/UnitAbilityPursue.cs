/*
 * Attaches a pursue combat modifier built from PursuitLevel at initialize and replaces it after
 * every attack phase. PursuitLevel is also formatted into the base title and description.
 */
using UnityEngine;

public class UnitAbilityPursue : UnitAbilityBase
{
	public int PursuitLevel;

	public override string IconSpriteName { get { return "icon_Pursue"; } }
	public override string ModifierTitle { get { return string.Format(base.ModifierTitle, PursuitLevel); } }
	public override string ModifierDescription { get { return string.Format(base.ModifierDescription, PursuitLevel); } }

	public override bool DestroyModifierAfterDisplay(ModifierBase mod)
	{
		return true;
	}

	protected override void Initialize()
	{
		base.Initialize();

		AddPursueModifier();

		RegisterForActions();
	}

	protected override void OnPhaseEnded(PhaseBase phase)
	{
		PhaseAttack attackAction = phase as PhaseAttack;
		if(attackAction != null)
		{
			// Each attack phase end swaps the pursue modifier for a fresh one at the current
			// PursuitLevel.
			RemoveModifiers();

			AddPursueModifier();
		}
	}

	private void AddPursueModifier()
	{
		ModifierCombatPursue pursuit = ModifierCombatPursue.Create(_unit, PursuitLevel, this);
		AddModifier(pursuit);
	}
}
