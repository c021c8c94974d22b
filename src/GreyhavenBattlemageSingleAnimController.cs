/*
 * Battlemage controller that shows a passive-effect object beside the idle or moving model, and
 * hides the moving one when dying.
 */
using UnityEngine;

public class GreyhavenBattlemageSingleAnimController : UnitSingleAnimController
{
	public GameObject _battlemagePassive_Idle;
	public GameObject _battlemagePassive_Moving;
	
	protected override void SetIdleState(bool isIdle)
	{
		if (IdleGameObject != null)
		{
			IdleGameObject.SetActive(isIdle);
			
			_battlemagePassive_Idle.SetActive(isIdle);
		}
		
		// The moving objects toggle only when an idle object also exists.
		if (IdleGameObject != null && MovingGameObject != null)
		{
			MovingGameObject.SetActive(!isIdle);
			
			_battlemagePassive_Moving.SetActive(!isIdle);
		}
	}
	
	protected override void SetDeathTrigger()
	{
		_animator.SetTrigger(kDeathTriggerName);
		_battlemagePassive_Moving.SetActive(false);
	}
}
