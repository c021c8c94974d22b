/*
 * Death handling for Ravos, with two endings chosen by IsPortalDeath. In a portal escape he
 * flinches, the camera moves and orbits, a portal appears and his unit shrinks to nothing. In a
 * particle death, camera shakes are timed with the normal death trigger. In mission Campaign12B
 * the death also starts a cinematic that hides the game UI, halves time and plays the same
 * particle burst.
 */
using System.Collections;
using UnityEngine;

public class RavosSingleAnimController : UnitSingleAnimController
{
	public bool IsPortalDeath = false;

	protected override void SetDeathTrigger()
	{
		DebugBehaviour.Log("RavosSingleAnimController.SetDeathTrigger() - IsPortalDeath: " + IsPortalDeath);

		// The portal branch never calls base.SetDeathTrigger; only the particle death uses the
		// base trigger.
		if (IsPortalDeath)
		{
			StartCoroutine(CoroutinePortalEscape());
		}
		else
		{
			StartCoroutine(CoroutineParticleDeath(transform));
			
			base.SetDeathTrigger();
		}
	}
	
	public override void PlayAnimation (UnitAnimationState animToPlay)
	{
		if (animToPlay == UnitAnimationState.Death)
		{
			if (PersistentGameObject.Instance.ActiveMission == Mission.TypeID.Campaign12B)
			{
				StartCoroutine(CoroutineCinematicEnding(transform));
			}
		}
		base.PlayAnimation (animToPlay);
	}

	private IEnumerator CoroutinePortalEscape()
	{
		// Plays the damage animation first, then waits a second before the escape audio.
		PlayAnimation (UnitAnimationState.Damage);
		UnitController unit = GetComponentInParent<UnitController>();

		yield return new WaitForSeconds(1.0f);
		
		// play the awesome audio
		AudioController.Play(SoundHookID.Mission_RavosEscapes);
		
		yield return PersistentGameObject.Instance.StartCoroutine(
			CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(gameObject.transform.position, 0.65f)
			);

		GameController.Instance.StartCoroutine(CameraController.Instance.CoroutineOrbitCamera(-10.0f));

		EffectFactory.Create(EffectType.RavosPortal, unit.transform.position);

		yield return new WaitForSeconds(2f);

		// Shrink the Ravos mesh.
		TweenScale unitTween = TweenScale.Begin(unit.gameObject, 2f, Vector3.zero);
		// Polls each frame until the 2-second scale tween disables itself on completion.
		while(unitTween.enabled)
		{
			yield return null;
		}
		yield return new WaitForSeconds(1.0f);

	}

	private IEnumerator CoroutineParticleDeath(Transform ravosTransform)
	{
		DebugBehaviour.Log("RavosSingleAnimController.CoroutineParticleDeath() - IsPortalDeath: " + IsPortalDeath);

		// Waits 0.9 and then 0.6 seconds, so the burst appears 1.5 seconds after the coroutine
		// starts.
		yield return new WaitForSeconds(0.9f);
		CameraController.Instance.ShakeCamera(0.08f, 0.2f);

		yield return new WaitForSeconds(0.6f);
		EffectFactory.Create(EffectType.RavosDeath, gameObject.GetComponent<UnitSingleEffectsSpawn>().SpecialParticleSpawn.position);
		CameraController.Instance.ShakeCamera(0.08f, 0.5f);

		yield return new WaitForSeconds(0.5f);
	}
	
	private IEnumerator CoroutineCinematicEnding(Transform ravosTransform)
	{
		DebugBehaviour.Log("RavosSingleAnimController.CoroutineCinematicEnding() - IsPortalDeath: " + IsPortalDeath);
		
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
		
		// Set after the UI is hidden, so the later 0.3, 0.35 and 1.0 second waits take about 0.6,
		// 0.7 and 2 real seconds.
		Time.timeScale = 0.5f;
		
		AudioController.Play(SoundHookID.Unit_Ravos_DeathCampaign);
		
		yield return PersistentGameObject.Instance.StartCoroutine(
			CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(ravosTransform.position, 0.6f)
			);
		
		GameController.Instance.StartCoroutine(CameraController.Instance.CoroutineOrbitCamera(-10.0f));
		
		yield return new WaitForSeconds(0.3f);
		CameraController.Instance.ShakeCamera(0.08f, 0.2f);
		
		yield return new WaitForSeconds(0.35f);
		// Uses the same burst position as the particle death, read from UnitSingleEffectsSpawn on
		// this object.
		EffectFactory.Create(EffectType.RavosDeath, gameObject.GetComponent<UnitSingleEffectsSpawn>().SpecialParticleSpawn.position);
		CameraController.Instance.ShakeCamera(0.08f, 0.5f);
		
		yield return new WaitForSeconds(1.0f);
		
		InteractionManager.Instance.SetInputEnabled(true);
	}
}
