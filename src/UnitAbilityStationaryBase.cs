/*
 * Base for abilities that work only while their unit stays put. Subclasses supply AddNewModifiers
 * and OnUnitMoved; for an activated unit the base adds modifiers at each move phase start and
 * removes them when an attack phase ends. A combat effect is reported only if the attacker didn't
 * move during movement. Initialize subscribes OnUnitMoved to UnitHasMoved, and OnDestroy
 * unsubscribes it.
 */
using UnityEngine;

public abstract class UnitAbilityStationaryBase : UnitAbilityBase 
{
	/// <summary>
	/// A subclass sets this false before base Initialize runs to skip the initial AddNewModifiers
	/// call.
	/// </summary>
	protected bool _addModifiersOnInitialize = true;

	protected abstract void OnUnitMoved(UnitController movedUnit);
	protected abstract void AddNewModifiers();

	public override bool WillHaveCombatEffect(CombatResults combat)
	{
		return combat != null && combat.Attacker != null &&	// need a valid combat with attacker
				!combat.Attacker.UnitMovedDuringMovement();		// stationary effects don't trigger if the unit moved this turn
	}

	public virtual bool ShowRangeIndicatorsForHex(HexController hex)
	{
		return hex != null && _unit != null;
	}

	protected override void Initialize()
	{
		base.Initialize();

		if(_addModifiersOnInitialize)
		{
			AddNewModifiers();
		}

		UnitActivation act = _unit.Activation;
		// A unit that already moved this movement phase loses the modifiers just added, keeping
		// the stationary rule for abilities initialized mid-turn.
		if(act != null && act.MovedDuringMovementPhase)
		{
			CleanupModifiers();
		}

		RegisterUnitEvents();
		RegisterForActions();
	}

	protected override void OnPhaseBegin(PhaseBase action)
	{
		base.OnPhaseBegin(action);

		if(_unit == null || !_unit.IsActivated)
		{
			return;
		}

		if(action is PhaseMove)
		{
			AddNewModifiers();
		}
	}

	protected override void OnPhaseEnded(PhaseBase action)
	{
		base.OnPhaseEnded(action);

		if(_unit == null || !_unit.IsActivated)
		{
			return;
		}

		if(action is PhaseAttack)
		{			
			CleanupModifiers();
		}
	}

	protected override void OnDestroy()
	{
		UnregisterUnitEvents();
		base.OnDestroy();		
	}

	protected void RegisterUnitEvents()
	{
		// Get a callback when unit moves so we can remove ourselves
		_unit.UnitHasMoved += OnUnitMoved;
	}

	protected void UnregisterUnitEvents()
	{
		_unit.UnitHasMoved -= OnUnitMoved;
	}

	protected virtual void CleanupModifiers()
	{
		RemoveModifiers();
	}
}
