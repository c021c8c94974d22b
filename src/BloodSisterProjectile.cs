/*
 * A blood sister ranged shot that starts at its origin and shows a staff glow there, then after
 * 0.2 seconds jumps straight to the target. FinishProjectile plays the hit sound, shake and effect
 * once, guarded by _isFinished.
 */
using UnityEngine;
using System.Collections;

public class BloodSisterProjectile : Projectile
{
	private void Start()
	{
		_startupTime = Time.time;
		transform.position = OriginWorldPosition;
		
		StartCoroutine (CoroutineAttackSequence());
	}

	public override void FinishProjectile()
	{
		if(!_isFinished) {
			AudioController.Play(SoundHookID.Unit_BloodSister_RangedHit);
			CameraController.Instance.ShakeCamera(0.05f, 0.2f);
			EffectFactory.Create(EffectType.BloodSisterAttack, WorldTarget);
			ProjectileIsDone();
			GameObject.Destroy(this.gameObject);
			_isFinished = true;
		}
	}

	private IEnumerator CoroutineAttackSequence()
	{
		EffectFactory.Create(EffectType.BloodSisterStaffGlow, OriginWorldPosition);
		yield return new WaitForSeconds(0.2f);
		transform.position = WorldTarget;
	}
}
