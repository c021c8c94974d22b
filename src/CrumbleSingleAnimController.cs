/*
 * Replaces the normal death animation with a crumble. Death sets the animator's death trigger and
 * spawns an effect. The OnCrumbleStart and OnCrumbleFinished hooks swap the whole mesh for the
 * pieces and then stop the animator.
 */
using UnityEngine;
using System.Linq;

public class CrumbleSingleAnimController : UnitSingleAnimController
{
	public SkinnedMeshRenderer WholeMesh;
	public GameObject PiecesParent;

	protected bool _isCrumbling;

	protected override void Initialize()
	{
		base.Initialize();

		PiecesParent.SetActive(false);
	}
	
	public override void PlayAnimation (UnitAnimationState animToPlay)
	{
		// Requests on an inactive object are dropped entirely, including death.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		
		// Going from death back to idle restores the whole mesh and hides the pieces, so a reused
		// unit looks intact again.
		if (_currentState == UnitAnimationState.Death && animToPlay == UnitAnimationState.Idle)
		{
			PiecesParent.SetActive(false);
			WholeMesh.gameObject.SetActive(true);
		}
		
		if (animToPlay == UnitAnimationState.Death)
		{
			PlayCrumbleDeath();
		}
		else
		{
			base.PlayAnimation(animToPlay);
		}
	}

	protected virtual void PlayCrumbleDeath()
	{
		_isCrumbling = true;
		SetIdleState(false);
		EffectFactory.Create(EffectType.RuneGolemDeath, PiecesParent.transform.position);

		_animator.enabled = true;
		
		// Set the death trigger:
		PlayAnimationMecanim(UnitAnimationState.Death);
	}

	protected virtual void OnCrumbleStart()
	{
		WholeMesh.gameObject.SetActive(false);
		PiecesParent.SetActive(true);
	}
	
	// Golem isn't coming back from death
	protected virtual void OnCrumbleFinished()
	{
		if (_isCrumbling)
		{
			_animator.enabled = false;
		}
	}
}
