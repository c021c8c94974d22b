/*
 * Ironbound crumble variant that spawns no effect when death starts. Crumble start spawns the
 * effect and swaps to the pieces, then a frame later enables a second animator. Crumble finish
 * disables that animator again.
 */
using System.Collections;
using UnityEngine;

public class IronboundSingleAnimController : CrumbleSingleAnimController {

	///
	/// Private Members
	///

	[SerializeField]
	private Animator _crumbleAnimator = null;



	protected override void PlayCrumbleDeath()
	{
		_isCrumbling = true;
		SetIdleState(false);
		_animator.enabled = true;
		
		// Set the death trigger:
		PlayAnimationMecanim(UnitAnimationState.Death);
	}
	
	protected override void OnCrumbleStart()
	{
		StartCoroutine(CoroutineCrumbleStart());
	}
	
	// Ironbound isn't coming back from death
	protected override void OnCrumbleFinished()
	{
		base.OnCrumbleFinished();
		_crumbleAnimator.enabled = false;
	}

	private IEnumerator CoroutineCrumbleStart()
	{
		EffectFactory.Create(EffectType.IronboundDeath, PiecesParent.transform.position);
		WholeMesh.gameObject.SetActive(false);
		PiecesParent.SetActive(true);
		// Waiting one frame lets the pieces activate before their animator starts.
		yield return null;
		_crumbleAnimator.enabled = true;
	}

}
