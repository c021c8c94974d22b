using UnityEngine;

/// <summary>
/// Used to play any number of audio sources - used for battle
/// </summary>
public class SoundMulti : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
