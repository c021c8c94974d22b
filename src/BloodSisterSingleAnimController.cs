/*
 * Blood sister animation controller that picks a ranged or melee attack trigger from the parent
 * UnitData, and adds a death effect and camera shake. In mission Campaign12A her death also starts
 * a slowed cinematic. That cinematic hides the game UI, moves the camera to her and gives input
 * back after a wait.
 */
using System.Collections;
using UnityEngine;

public class BloodSisterSingleAnimController : UnitSingleAnimController
{
	protected const string kRangeAttackTrigger = "TriggerAttackRange";
	protected const string kMeleeAttackTrigger = "TriggerAttackMelee";
	
	private UnitData _unitData;
	
	protected override void Initialize()
	{
		// Cached from a parent object; SetAttackTrigger reads IsRanged from it on every attack.
		_unitData	= GetComponentInParent<UnitData>();
		base.Initialize();
	}
	
	public override void PlayAnimation (UnitAnimationState animToPlay)
	{
		if (animToPlay == UnitAnimationState.Death)
		{
			EffectFactory.Create(EffectType.BloodSisterDeath, transform.position);
			CameraController.Instance.ShakeCamera(0.05f, 0.2f);
			
			if (PersistentGameObject.Instance.ActiveMission == Mission.TypeID.Campaign12A)
			{
				StartCoroutine(CoroutineCinematicEnding(transform));
			}
		}
		
		base.PlayAnimation (animToPlay);
	}
	
	protected override void SetAttackTrigger()
	{
		if(_unitData.IsRanged) {
			_animator.SetTrigger(kRangeAttackTrigger);
		} else {
			_animator.SetTrigger(kMeleeAttackTrigger);
		}
	}
	
	private IEnumerator CoroutineCinematicEnding(Transform bloodSisterTransform)
	{
		// Halving the time scale also stretches the later WaitForSeconds(3.0f) to about six real
		// seconds.
		Time.timeScale = 0.5f;
		
		InteractionManager.Instance.SetInputEnabled(false);
		
		GameUIManager _gameUI = GameUIManager.Instance;
		_gameUI.DeploymentArea.gameObject.SetActive(false);
		_gameUI.LoreArea.SetVisible(false);
		_gameUI.PhaseArea.SetAdvanceButtonVisible(false);
		_gameUI.PhaseArea.SetPhaseIconsVisible(false);
		_gameUI.SetBottomEdgeVisible(false);
		_gameUI.EnemyArea.Hide();
		_gameUI.PlayerArea.Hide();
		_gameUI.SelectionArea.SetVisible(false);
		
		// The focus animation runs on the persistent object and is awaited, so the orbit and shake
		// start only once the camera arrives.
		yield return PersistentGameObject.Instance.StartCoroutine(
			CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(bloodSisterTransform.position, 0.85f)
			);
		
		GameController.Instance.StartCoroutine(CameraController.Instance.CoroutineOrbitCamera(-10.0f));
		
		CameraController.Instance.ShakeCamera(0.08f, 3.0f);
		
		yield return new WaitForSeconds(3.0f);
		
		InteractionManager.Instance.SetInputEnabled(true);
	}
}
