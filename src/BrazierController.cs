/*
 * Turns on each assigned fire effect object when LightFires runs, skipping empty array slots.
 */
using UnityEngine;

public class BrazierController : MonoBehaviour 
{
	public GameObject[] _fireEffects;
	
	public void LightFires()
	{
		for (int i = 0; i < _fireEffects.Length; i++)
		{
			if (_fireEffects[i] != null)
			{
				_fireEffects[i].SetActive(true);
				
				DebugBehaviour.Log("Setting fires active");
			}
		}
	}
}
