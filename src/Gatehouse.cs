using UnityEngine;

/// <summary>
/// The great building of a siege map (a gate, a foundry) whose fall the destroy-hexes missions
/// play as a cinematic: the camera moves to CinematicCameraAngle, then PlayDestruction blows the
/// standing model apart and leaves the ruin in its place.
/// </summary>
public class Gatehouse : MonoBehaviour
{
	#region Members

	/// <summary>
	/// Where the camera stands to watch the destruction; none keeps the camera where it is.
	/// </summary>
	public Transform CinematicCameraAngle;

	[SerializeField]
	private GameObject _standingModel;

	[SerializeField]
	private GameObject _destroyedModel;

	#endregion

	#region Public Methods

	public void PlayDestruction()
	{
		EffectFactory.Create(EffectType.BuildingExplosion, transform.position);

		if (_standingModel != null)
		{
			_standingModel.SetActive(false);
		}

		if (_destroyedModel != null)
		{
			_destroyedModel.SetActive(true);
		}
	}

	#endregion
}
