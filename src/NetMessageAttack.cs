/*
 * During the attack phase, marks the phase as waiting for a handshake and then awaits the combat
 * sequence between the attacker and defender, both looked up by UID. In any other phase it only
 * logs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class NetMessageAttack : NetMessageBase
{
    public uint _attackerUID;
    public uint _defenderUID;

    public NetMessageAttack() : base() { }

    public NetMessageAttack(uint attacker, uint defender)
    {
        _attackerUID = attacker;
        _defenderUID = defender;
    }

    public override IEnumerator CoroutineExecute()
    {
	    PhaseAttack attackPhase = GameController.Instance.CurrentPhase as PhaseAttack;
		if (attackPhase == null)
		{
			ConsoleNGUI.Log("NetMessageAttack.Execute() - Current phase is not phase attack");
			yield break;
		}

	    UnitController attackingUnit = UnitManager.FindUnitWithID(_attackerUID);
	    UnitController defendingUnit = UnitManager.FindUnitWithID(_defenderUID);

	    // This is set before combat starts; NetMessageCombatHandshake clears it when the peer's
	    // handshake arrives.
	    PhaseAttack.IsWaitingForHandshake = true;
	    yield return attackPhase.StartCoroutine(attackPhase.CoroutineCombatSequence(attackingUnit, defendingUnit));
    }
}
