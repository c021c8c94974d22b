using UnityEngine;
using System.Collections;

/// <summary>
/// The point a ranged model shoots from; it sits on the model's object, one per shot. Initialize
/// aims it and fires one projectile after LaunchDelay, the moment in the attack the shot leaves.
/// FiredProjectile is raised when the projectile leaves and ProjectileHit when it lands.
/// </summary>
public class ProjectileOrigin : MonoBehaviour
{
	#region Constants

	private const float kDefaultLaunchDelay = 0.5f;

	#endregion

	#region Public Fields

	/// <summary>
	/// The projectile fired; it carries a Projectile component.
	/// </summary>
	public GameObject ProjectilePrefab;

	/// <summary>
	/// Seconds from Initialize until the shot leaves.
	/// </summary>
	public float LaunchDelay = kDefaultLaunchDelay;

	#endregion

	#region Events

	/// <summary>
	/// Raised with each projectile as it leaves, so listeners can dress it (e.g. parent an effect).
	/// </summary>
	public event System.Action<Projectile> FiredProjectile;

	/// <summary>
	/// Raised with each projectile when it has hit its target.
	/// </summary>
	public event System.Action<Projectile> ProjectileHit;

	#endregion

	#region Public Methods

	/// <summary>
	/// Aims at targetWorldPos and fires one projectile at it after LaunchDelay.
	/// </summary>
	public void Initialize(Vector3 targetWorldPos)
	{
		StartCoroutine(CoroutineLaunch(targetWorldPos));
	}

	#endregion

	#region Private Methods

	private IEnumerator CoroutineLaunch(Vector3 targetWorldPos)
	{
		yield return new WaitForSeconds(LaunchDelay);

		Vector3 originWorldPos = transform.position;
		GameObject projectileObj = Instantiate(ProjectilePrefab, originWorldPos, Quaternion.identity) as GameObject;
		Projectile projectile = projectileObj.GetComponent<Projectile>();
		projectile.OriginWorldPosition = originWorldPos;
		projectile.WorldTarget = targetWorldPos;
		projectile.Finished += OnProjectileFinished;

		if (FiredProjectile != null)
		{
			FiredProjectile(projectile);
		}
	}

	private void OnProjectileFinished(Projectile projectile)
	{
		projectile.Finished -= OnProjectileFinished;

		if (ProjectileHit != null)
		{
			ProjectileHit(projectile);
		}
	}

	#endregion
}
