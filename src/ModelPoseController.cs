/*
 * Slows this object's Animator to a tenth of normal speed on Awake and fires its TriggerAttack
 * trigger on Start, doing neither if no Animator is found.
 */
using UnityEngine;

public class ModelPoseController : MonoBehaviour {

	Animator _animator;

	void Awake(){
		_animator = GetComponent<Animator>();
		if( _animator == null ){
			DebugBehaviour.LogError( "Unable to locate Animator on this object!!" );
			return;
		}

		_animator.speed = 0.1f;
	}

	// Use this for initialization
	void Start () {
		if( _animator != null ){
			_animator.SetTrigger( "TriggerAttack" );
		}

	}

	void OnEndOfIdle(){
	}

	void OnBeginOfIdle(){
	}

	void ShootProjectile(){
	}

	void SetProjectileVisibility( int vis ){

	}
}
