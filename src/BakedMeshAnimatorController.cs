/*
 * Keeps three animators on one object from moving in lockstep. Each animator gets a random speed
 * scale and a random start delay. When the object becomes visible, the animators switch on one
 * after another. When it leaves view, all three switch off at once.
 */
using System.Collections;
using UnityEngine;


public class BakedMeshAnimatorController : MonoBehaviour
{
	public Animator Animator1;
	public Animator Animator2;
	public Animator Animator3;
	
	private float _offset1;
	private float _offset2;
	private float _offset3;
	
	private float _playbackSpeed1;
	private float _playbackSpeed2;
	private float _playbackSpeed3;
	
	private void Start()
	{
		// Each delay is drawn from 0 to 0.2 seconds once and reused on every later visibility
		// change.
		_offset1 = FENVIBEXRandom.Random(0.0f, 0.2f);
		_offset2 = FENVIBEXRandom.Random(0.0f, 0.2f);
		_offset3 = FENVIBEXRandom.Random(0.0f, 0.2f);
		
		Animator1.speed *= FENVIBEXRandom.Random(0.9f, 1.1f); 
		Animator2.speed *= FENVIBEXRandom.Random(0.9f, 1.1f); 
		Animator3.speed *= FENVIBEXRandom.Random(0.9f, 1.1f); 
	}
	
	private void OnBecameVisible()
	{
		StartCoroutine(CoroutineSetAnimationsEnabled(true, true));
	}
	
	private void OnBecameInvisible()
	{
		SetAnimationsEnabled(false);
	}
	
	private void SetAnimationsEnabled(bool enabled)
	{
		Animator1.enabled = enabled;
		Animator2.enabled = enabled;
		Animator3.enabled = enabled;
	}
	
	private IEnumerator CoroutineSetAnimationsEnabled(bool enabled, bool wait)
	{
		if (wait)
		{
			yield return new WaitForSeconds(_offset1);
		}
		
		Animator1.enabled = enabled;
		
		if (wait)
		{
			yield return new WaitForSeconds(_offset2);
		}
		
		Animator2.enabled = enabled;
		
		if (wait)
		{
			yield return new WaitForSeconds(_offset3);
		}
		
		Animator3.enabled = enabled;
	}
}
