using UnityEngine;

public class HexSelection : MonoBehaviour 
{
	#region Private Constants

	/// <summary>
	/// In degrees per second; scaled by Time.deltaTime, that is one full turn every 9 seconds.
	/// </summary>
	const int kRotationSpeed = 40;

	#endregion

	public ParticleSystem SelectionParticles;

	#region Overridden MonoBehaviour Methods
	
	void Start()
	{
		SelectionParticles.Play();
	}

	// Rotate the selection object around the Y axis
	void Update () 
	{
		transform.Rotate(Vector3.up, kRotationSpeed * Time.deltaTime);
	}

	#endregion
}
