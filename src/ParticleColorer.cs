using UnityEngine;

/// <summary>
/// Tints the particle system on this object: setting TintColor gives its particles that start
/// colour.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ParticleColorer : MonoBehaviour
{
	#region Private Fields

	[SerializeField] private Color _tintColor = Color.white;

	#endregion

	#region Properties

	/// <summary>
	/// The start colour of the particles. Set on inactive objects too, so it does not rely on
	/// Awake having run.
	/// </summary>
	public Color TintColor
	{
		get { return _tintColor; }
		set
		{
			_tintColor = value;
			GetComponent<ParticleSystem>().startColor = _tintColor;
		}
	}

	#endregion
}
