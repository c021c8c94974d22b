/*
 * Priority message that clears PhaseAttack.IsWaitingForHandshake, which NetMessageAttack set. It
 * does this only while the attack phase is current; otherwise it just logs.
 */
using UnityEngine;
using System.Collections;

public class NetMessageCombatHandshake : NetPriorityMessageBase
{
   public override IEnumerator CoroutineExecute()
   {
	   PhaseAttack attackPhase = GameController.Instance.CurrentPhase as PhaseAttack;
	   if (attackPhase == null)
	   {
		   ConsoleNGUI.Log("NetMessageCombatHandshake.Execute() - Current phase is not phase attack");
		   yield break;
	   }

		PhaseAttack.IsWaitingForHandshake = false;
	 
       yield break;
   }
}
