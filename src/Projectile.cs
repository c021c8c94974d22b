using UnityEngine;

/// <summary>
/// A shot of a ranged attack. It flies in a straight line from OriginWorldPosition to WorldTarget
/// at Speed and finishes once it stands on the target; finishing tells its ProjectileOrigin, which
/// hands the hit back to whoever waits on the attack. Subclasses override FinishProjectile for
/// their own impact and call ProjectileIsDone from it.
/// </summary>
public class Projectile : MonoBehaviour
{
	#region Constants

	private const float kDefaultSpeed = 20.0f;

	#endregion

	#region Public Fields

	/// <summary>
	/// World units per second.
	/// </summary>
	public float Speed = kDefaultSpeed;

	/// <summary>
	/// Where the shot leaves, in world space; set by the ProjectileOrigin that fires it.
	/// </summary>
	public Vector3 OriginWorldPosition;

	/// <summary>
	/// Where the shot lands, in world space; set by the ProjectileOrigin that fires it.
	/// </summary>
	public Vector3 WorldTarget;

	#endregion

	#region Events

	/// <summary>
	/// Raised once, when the projectile has hit its target.
	/// </summary>
	public event System.Action<Projectile> Finished;

	#endregion

	#region Protected Fields

	protected bool  _isFinished = false;

	/// <summary>
	/// Time the flight began; the position along the flight is measured from it.
	/// </summary>
	protected float _startupTime;

	#endregion

	#region Unity Methods

	private void Start()
	{
		_startupTime = Time.time;
		transform.position = OriginWorldPosition;
		transform.LookAt(WorldTarget);
	}

	/// <summary>
	/// A projectile standing on its target finishes; otherwise it moves on along its flight. The
	/// check comes first, so a subclass that puts the projectile on the target itself finishes in
	/// the next frame.
	/// </summary>
	private void Update()
	{
		if (_isFinished)
		{
			return;
		}

		if (transform.position == WorldTarget)
		{
			FinishProjectile();
			return;
		}

		float flightDuration = (WorldTarget - OriginWorldPosition).magnitude / Speed;
		float progress = (flightDuration > 0.0f) ? (Time.time - _startupTime) / flightDuration : 1.0f;
		transform.position = Vector3.Lerp(OriginWorldPosition, WorldTarget, progress);
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Reports the hit and removes the projectile. Only the first call has an effect.
	/// </summary>
	public virtual void FinishProjectile()
	{
		if (!_isFinished)
		{
			ProjectileIsDone();
			Destroy(this.gameObject);
			_isFinished = true;
		}
	}

	#endregion

	#region Protected Methods

	/// <summary>
	/// Tells the listeners that the projectile has hit.
	/// </summary>
	protected void ProjectileIsDone()
	{
		if (Finished != null)
		{
			Finished(this);
		}
	}

	#endregion
}
