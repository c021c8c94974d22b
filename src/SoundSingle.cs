using UnityEngine;

/// <summary>
/// Used to play one audio source - used for map
/// </summary>
public class SoundSingle : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
