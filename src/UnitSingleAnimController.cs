/*
 * Drives a unit's Mecanim Animator from UnitAnimationState requests and, when an IdleGameObject is
 * assigned, swaps between that static idle object and the animated MovingGameObject. In that
 * setup, Awake disables the Animator and shows the idle object. Any non-idle request re-enables
 * the Animator and shows the moving object, and OnEndOfIdle switches back once _isInTransition and
 * the Animator allow it. Subclasses hook in through Initialize and the virtual trigger and
 * idle-state methods.
 */
using System;
using UnityEngine;

public class UnitSingleAnimController : MonoBehaviour {

	public enum UnitAnimationState {
		Walk,
		Run,
		Death,
		Idle,
		Attack,
		Heroic,
		Damage
	}

	protected const string kRunningFlagName = "IsRunning";
	protected const string kWalkingFlagName = "IsWalking";
	public const string kAttackingTriggerName = "TriggerAttack";
	protected const string kDeathTriggerName = "TriggerDeath";
	protected const string kHeroicTriggerName = "TriggerHeroic";
	protected const string kDamageTriggerName = "TriggerDmg"; 
	protected const string kHealTriggerName = "TriggerHeal";

    protected const float kAttackAnimationLength = 1.167f;
	protected const float kDeathAnimationLength = 2.0f;

    private const float kShowHideDelta = 2.0f;

    public GameObject IdleGameObject;
    public GameObject MovingGameObject;

	protected Animator					_animator;
    protected MeshBakeClone				_idleClone;
	/// <summary>
	/// Within this class only Death sets this and only an Idle request resets it, so it reads
	/// either Idle or Death.
	/// </summary>
	protected UnitAnimationState		_currentState = UnitAnimationState.Idle;
    private bool						_isInTransition = false;

    public UnitAnimationState CurrentState {
        get { return _currentState; }
    }

    private void Awake() {
        _animator = GetComponent<Animator>();

		if (_animator == null) {
			DebugBehaviour.LogError("Could not find Animator component for unit");
			return;
		}

        if (IdleGameObject != null) {
            _animator.enabled = false;
            _idleClone = IdleGameObject.GetComponentInChildren<MeshBakeClone>();            
        }

        // Each unit gets its own speed between 0.9 and 1.1 times normal, so identical units drift
        // out of step.
        _animator.speed = FENVIBEXRandom.Random(0.9f, 1.1f);                
        SetIdleState(true);
        Initialize();
    }

	protected virtual void Initialize() { }

    /// <summary>
    /// Assigns the same shared array to every MeshRenderer and SkinnedMeshRenderer under
    /// MovingGameObject, inactive ones included, and to the idle MeshRenderer, so no per-renderer
    /// material copies are made. A null array changes nothing.
    /// </summary>
    public void InitializeColors(UnityEngine.Material[] coloredMaterials) {

		if (coloredMaterials == null) {
			DebugBehaviour.LogWarning("ColoredMaterials are null");
			return;
		}

		if (MovingGameObject != null) {
			Renderer[] renderers = MovingGameObject.GetComponentsInChildren<Renderer>(true);

			if (renderers == null || renderers.Length == 0) {
				DebugBehaviour.LogError("Unable to find skinned mesh for " + this);
			}
			else {
				for (int i = 0; i < renderers.Length; ++i) {
					if (renderers[i] is MeshRenderer ||
					    renderers[i] is SkinnedMeshRenderer) {
						renderers[i].sharedMaterials = coloredMaterials;				
					}
				}
			}
		}

		if (IdleGameObject != null) {
			MeshRenderer idleRenderer = IdleGameObject.GetComponent<MeshRenderer>();

			if (idleRenderer == null) {
				DebugBehaviour.LogError("Unable to find idle mesh for " + this);
			}
			else {
				idleRenderer.sharedMaterials = coloredMaterials;
			}
		}
    }


    public void RotateTo(Quaternion goalRotation, float t) {

		// Dead or inactive units keep their rotation. t is the Slerp fraction, so 0.5 turns
		// halfway toward goalRotation and 1 snaps to it.
		if (gameObject.activeInHierarchy && _currentState != UnitAnimationState.Death) {
			transform.rotation = Quaternion.Slerp(transform.rotation, goalRotation, t);
		}
    }

    public virtual void PlayAnimation(UnitAnimationState animToPlay) {
        if (!gameObject.activeInHierarchy) {
            return;
        }
      
        PlayAnimationMecanim(animToPlay);
    }

    protected void PlayAnimationMecanim(UnitAnimationState animToPlay) {

        // Raised before the switch so that OnEndOfIdle will not swap back to the idle object while
        // this animation starts. The Idle case lowers it again.
        _isInTransition = true;
        switch (animToPlay) {
            case UnitAnimationState.Attack:
                SetIdleState(false);                   
                _animator.enabled = true;
				SetAttackTrigger();
                break;

			case UnitAnimationState.Death:
				SetIdleState(false);
				_animator.enabled = true;
				SetDeathTrigger();
				_currentState = animToPlay;
				break;

            case UnitAnimationState.Idle:
                _isInTransition = false;
                _animator.SetBool(kRunningFlagName, false);
                _animator.SetBool(kWalkingFlagName, false);
                
                if (_currentState == UnitAnimationState.Death) {
                    _currentState = UnitAnimationState.Idle;
                }

                // Idle first plays on the animated mesh: the Animator is re-enabled and the moving
                // object shown, and the swap to the static idle object waits for OnEndOfIdle.
                if (IdleGameObject != null) {
                    _animator.enabled = true;
                    MovingGameObject.SetActive(true);
                }

                break;

            case UnitAnimationState.Run:
                SetIdleState(false);
                _animator.enabled = true;
                _animator.SetBool(kRunningFlagName, true);                
                break;

            case UnitAnimationState.Walk:
                SetIdleState(false);
                _animator.enabled = true;
                _animator.SetBool(kWalkingFlagName, true);                
                break;

			case UnitAnimationState.Heroic:
				SetIdleState(false);
				_animator.enabled = true;
				_animator.SetTrigger(kHeroicTriggerName);
				break;

			case UnitAnimationState.Damage:
				SetIdleState(false);
				_animator.enabled = true;
				_animator.SetTrigger(kDamageTriggerName);
				break;
        }
    }

	protected virtual void SetAttackTrigger() {
		_animator.SetTrigger(kAttackingTriggerName);
	}

	protected virtual void SetDeathTrigger() {
		_animator.SetTrigger(kDeathTriggerName);
	}

    /// <summary>
    /// IdleGameObject follows isIdle and MovingGameObject the opposite, but the moving object is
    /// toggled only when both exist, so without an idle object nothing is hidden.
    /// </summary>
    protected virtual void SetIdleState(bool isIdle) {

        if (IdleGameObject != null) {
            IdleGameObject.SetActive(isIdle);
        }
              
        if (IdleGameObject != null && MovingGameObject != null) {
            MovingGameObject.SetActive(!isIdle);
        }
    }

    private void OnBeginOfIdle() {
        _isInTransition = false;
    }

    /// <summary>
    /// Returns without change if there is no idle object or a non-idle request has raised
    /// _isInTransition. Otherwise, unless layer 0 is blending, it stops the Animator, asks the idle
    /// clone to reset its frame count, and shows the static idle object.
    /// </summary>
    private void OnEndOfIdle() {
        if (IdleGameObject == null || _isInTransition) {
            return;
        }
        //Avoid the case we are playing some other anim and we hit that we are idle for
        //one frame animation

        bool isInTransition = _animator.IsInTransition(0);

        if (isInTransition) {
            return;
        }
        
        _animator.enabled = false;

        if (_idleClone != null) {          
            _idleClone.ResetFrameCount = true;
        }
        

        SetIdleState(true);
    }    
}
