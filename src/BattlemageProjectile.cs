/*
 * Ends a battlemage shot once: shakes the camera, spawns the hit effect at the target, then
 * destroys itself after 0.2 seconds.
 */
using UnityEngine;

public class BattlemageProjectile : Projectile
{
	protected const float kArrowSpeed = 20.0f;
	
	public override void FinishProjectile()
	{
		if (!_isFinished) {
			CameraController.Instance.ShakeCamera (0.02f, 0.2f);
			EffectFactory.Create (EffectType.BattlemageAttack, WorldTarget);
			
			ProjectileIsDone ();
			GameObject.Destroy(this.gameObject, 0.2f);
			_isFinished = true;
		}
	}
}
