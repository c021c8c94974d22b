using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton camera rig. Input moves FocusPointTransform, zoomGoal is derived from it and
/// ZoomPercent, and the camera parent either snaps to zoomGoal or tweens to it.
/// </summary>
public class CameraController : MonoBehaviour
{
	public enum CameraMoveFidelity
	{
		EveryFrame,
		LowResolution,
		DoneMoving,
	}

	/// <summary>
	/// Also the default duration of the focus-point position tween, and the quiet time LateUpdate
	/// waits before raising MovingDone.
	/// </summary>
	private const float kMoveDoneWaitDur = 0.5f;	// Defines the amount of time that must pass without camera movement before we think its done moving
	private const float kAltPlayerRotationOffset = 180f;	// This is the amount to rotate the camera if the player is the second one
	private const float kTacticalTransitionDur = 1f;
	/// <summary>
	/// Also the magnitude below which pan and rotate momentum count as spent in Update.
	/// </summary>
	private const float kZoomTacticalPercent = 0.01f;	// The change in ZoomPercent from default to Tactical after we *think* the user wants to Tactical Zoom

	private const float kMoveSpeed = 0.02f;	// Scales how fast the camera moves from touch pans
	private const float kZoomSpeed = 0.002f;	// Scalar for how fast the camera zooms following the touches
	private const float kOrbitScaler = 1f;
	private const float kMomentumAmount = 0.5f;	// Amount to multiply any 'momentum' by
	private const float kDampenStrength = 9f; // Strength of momentum dissipation

	public static string kTag = "CameraController";

	/// <summary>
	/// Assigned at the end of Awake. A second instance destroys its own object and never replaces
	/// it.
	/// </summary>
	private static CameraController _instance = null;

	public static CameraController Instance { get { return _instance; } }

	// MEMBER VARIABLES + MONOBEHAVIOURS
	// ###########
	// Members

	public Transform MainCamParentTransform;

	// points
	public Transform TransformTweenStart;	// The Transform that the camera should move off of (dynamically updated) when tweening
	public Camera MainCamera;
	public Transform zoomClose;
	public Transform zoomFar;
	public Transform zoomGoal;
	public LayerMask groundLayer;	// Users should only be able to zoom on the ground; this allows us to mask that

	public float ZoomPercent;	// This is the range variable, and alters how restricted camera movement is based on our current zoom altitude

	public Rect RectMoveBounds; // Movement restriction
	Rect _curZoomBounds;	// This is scaling the bounds back to the current zoom level

	public float MaxOrbitAngle;

	public Camera camTacticalPositioning;
	public Camera camTacticalPositioningAlt;

	// Camera.main's Capsule Collider
	public CapsuleCollider CameraCollider;

	// InteractionTransforms
	public Transform FocusPointTransform;
    public Transform StartPosition0;
    public Transform StartPosition1;
    public Transform CCPosition0;
    public Transform CCPosition1;
    public LayerMask uiLayer;
    public UICamera camInteraction;

	UICamera _uiCamera;

	bool _blockInput = false;
    bool _isAnimatingCamera = false;
    bool _wasMoved = false;
	bool _useAltCamera = false;
	bool _isDragging = false;
	bool firstTouch = true;

	public float _zoomPanModifier;
	private float _prevPinchDistance = -1f;
	private float _startThresholdDistance = -1f;
	private float _startOrbitAngle = -1f;
	private float _orbitThreshold = 8f;
	private float _lastMovedTimestamp = 0f;
	private float _lastOrbitAngle = -1f;
	private float _curOrbitAngle = -1f;
	
	bool _freeOrbit = false;
	float _deltaZoom;
    
	// Momentum
	private Vector2 _panMomentum;
	private Vector2 _rotateMomentum;
	
	// Events
    public event Action Moved = delegate { };	// The Moved event is triggered when the camera moves somehow
	public event Action MovingDone = delegate {};	// The MovingDone event is triggered after the camera moves

	// Scaling
	static float _scaledWidth;
	static float _screenHeight;

	// Needed TWEENS
	private TweenPosition _tweenPosFocusPoint;
	private TweenTransform _tweenTransform;

	// Cache these values to help prevent extraneous calculations and allocations
	private Vector3 _v3ToFocusPoint;	// World Vector between the camera and the focus point transform
	private Vector3 _v3ForwardToFocus;	// World Vector pointing to the direction to have facing the same as the focus point transform

	public bool IsAltCam { get { return _useAltCamera; } }

	// PROPERTIES
	// ###########
	// Properties

	public bool IsDragging
	{
		set { _isDragging = value; }
		get { return _isDragging; }
	}

	// If we are changing Focus Position, Animate the camera to follow
	public float FocusAnimationDuration
	{
		get { return _tweenPosFocusPoint.duration; }
	}

	 public bool IsAnimating
    {
        get { return _isAnimatingCamera || _tweenTransform.enabled; }
    }
   
	public bool BlockInput
	{
		get { return _blockInput; }
		set { _blockInput = value; }
	}

	void Awake()
	{
		// A duplicate destroys itself before the tweens are cached, so only the first instance
		// ever owns them.
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}

		// Check to see if we have an exisiting Tween on our focus point transform
		_tweenPosFocusPoint = FocusPointTransform.GetComponent<TweenPosition>();
		// The tween is added disabled so it does not start playing the moment it is attached.
		if (_tweenPosFocusPoint == null)
		{
			_tweenPosFocusPoint = FocusPointTransform.gameObject.AddComponent<TweenPosition>();
			_tweenPosFocusPoint.enabled = false;
			_tweenPosFocusPoint.duration = kMoveDoneWaitDur;
		}

		// Check to see if we have an existing Tween on the camra transform
		_tweenTransform = MainCamParentTransform.GetComponent<TweenTransform>();
		if (_tweenTransform == null)
		{
			_tweenTransform = MainCamParentTransform.gameObject.AddComponent<TweenTransform>();
			_tweenTransform.enabled = false;
			_tweenTransform.duration = kTacticalTransitionDur;
		}

		// Set last so that Instance only ever exposes an object whose tweens are already cached.
		_instance = this;
	}

	// MonoBehaviour Callbacks
	// ###########

	void Start ()
	{
		if (MainCamParentTransform == null)
		{
			DebugBehaviour.LogError("Have not assigned the Main Camera Transform");
			return;
		}

		_uiCamera = GameUIManager.Instance.camUI;

		GameController.Instance.PlayerTurnBegin += OnNewPlayerTrigger;

		// Scale our rectangle by how big our board is ( 12 x 9 is the default since that's the board size we are using for now)
		RectMoveBounds.width = HexBoard.Width * (RectMoveBounds.width / 12.0f);
		RectMoveBounds.height = HexBoard.Height * (RectMoveBounds.height / 9.0f);

		_curZoomBounds = RectMoveBounds;

		// Camera should default to its zoomed in orientation
		ZoomPercent = 0f;

		float platformDpi = Screen.dpi;
		if(platformDpi <= 0)
		{
			// Unity's best "I am unsure of the correct dpi" value has been used
			platformDpi = 130.0f;
		}

		// Applies the zoom so _curZoomBounds and _zoomPanModifier are valid before the first
		// Update.
		SetCameraZoom(ZoomPercent);
	}

	 void OnDestroy()
    {
        if (_instance == this) _instance = null;
        // Setting the events to null drops every subscriber. Moved and MovingDone are not raised
        // after this.
        Moved = null;
        MovingDone = null;
    }


	void LateUpdate ()
	{
		float _curTimeStamp = Time.realtimeSinceStartup;


		// A tween in progress counts as movement every frame, so MovingDone waits until
		// kMoveDoneWaitDur after the last frame of the tween.
		if (_wasMoved ||
            _isAnimatingCamera ||
            _tweenTransform.enabled)
        {
			Moved.Invoke();
            _wasMoved = false;
			_lastMovedTimestamp = _curTimeStamp;
            MainCamParentTransform.hasChanged = false;
		}
		

		// _lastMovedTimestamp of -1 means MovingDone has already fired. It fires once per burst of
		// movement.
		if (_lastMovedTimestamp > 0 &&
			_curTimeStamp - _lastMovedTimestamp > kMoveDoneWaitDur)
		{
			MovingDone.Invoke();
			_lastMovedTimestamp = -1;
		}
	}
	
	void Update()
	{

		float deltaTime = Time.deltaTime;
		
		// While a coroutine drives the camera, touch input and momentum both pause.
		if (_blockInput || _isAnimatingCamera) {
			return;
		}

		int touchCount = Input.touchCount;
		Vector3 moveVector = Vector3.zero;

		if (touchCount > 0)
		{
			Touch fingerOne = Input.GetTouch(0);

			// Two Touch Touch Functionality
			if (touchCount == 2)
			{

				Touch fingerTwo = Input.GetTouch(1);

				// Don't allow zooming once we press on the UI
				if (IsInteractingWithUI(fingerOne.position) ||
					IsInteractingWithUI(fingerTwo.position))
				{
					ResetTouchData();
				}

				float newPinchDistance = (fingerOne.position - fingerTwo.position).magnitude;

				// A negative _prevPinchDistance marks the first frame of a two-finger gesture. It
				// records the baselines and skips zooming and orbiting for that frame.
				if (_prevPinchDistance < 0)
				{
					_prevPinchDistance = newPinchDistance;
					_startOrbitAngle = DetermineTouchesAngle(fingerOne, fingerTwo);
					_lastOrbitAngle = _startOrbitAngle;
					_freeOrbit = false;
					return;
				}

				if (fingerOne.phase == TouchPhase.Moved || fingerTwo.phase == TouchPhase.Moved)
				{
					TouchOrbit(fingerOne, fingerTwo);
					TouchZoom(newPinchDistance, fingerOne, fingerTwo);
				}
				else if (fingerOne.phase == TouchPhase.Ended ||
					fingerTwo.phase == TouchPhase.Ended)
				{
					ResetTouchData();
					return;
				}

				// Stored every frame, so the next TouchZoom only uses the change since this frame.
				_prevPinchDistance = newPinchDistance;

			}
			else if (touchCount == 1)
			{
				// Don't pan if this is the first frame, or the app didn't start up from touch input
				if( Mathf.Approximately( fingerOne.deltaTime, 0)) return;

				// Rescales the touch delta to this frame's length. A finger delta measured over
				// 0.033s, applied in a 0.016s frame, is scaled by about 0.5.
				float fpsScale = deltaTime / fingerOne.deltaTime;	// FPS scale allows us to have the same touch to camera pan relation no matter the FPS
				Vector2 theDelta;
				theDelta.x = -(fingerOne.deltaPosition.x) * fpsScale;
				theDelta.y = -(fingerOne.deltaPosition.y) * fpsScale;

				moveVector = new Vector3(theDelta.x, 0, theDelta.y);

				// Pan
				if ( fingerOne.phase == TouchPhase.Moved)
				{
					// The first Moved frame of a drag is dropped. ResetTouchData re-arms this on
					// lift.
					if (firstTouch)
					{
						firstTouch = false;
						return;
					}
					if (IsInteractingWithUI(fingerOne.position))
					{
						ResetTouchData();
						return;
					}

					moveVector *= _zoomPanModifier;
					MoveWithinBounds(moveVector);

					// Lerping by 0.67 toward the sum adds about two thirds of this frame's
					// contribution to the momentum.
					_panMomentum = Vector2.Lerp(_panMomentum, _panMomentum + theDelta*kMomentumAmount*_zoomPanModifier, .67f);
				}
				else if (fingerOne.phase == TouchPhase.Ended)
				{
					ResetTouchData();
				}
			}
		}
		else
		{
			// With no fingers down, the stored momentum keeps the camera gliding until its
			// magnitude drops under the threshold.
			if( _panMomentum.magnitude > kZoomTacticalPercent )
			{
				Vector2 amount = NGUIMath.SpringDampen(ref _panMomentum, kDampenStrength, deltaTime);

				moveVector.x = amount.x;
				moveVector.z = amount.y;
				MoveWithinBounds(moveVector);
			}

			if( _rotateMomentum.magnitude > kZoomTacticalPercent )
			{
				Vector2 amount = NGUIMath.SpringDampen(ref _rotateMomentum, kDampenStrength, deltaTime);
				OrbitCamera(amount.x);
			}

			ResetTouchData();
		}

		// Momentum decays every frame, even while touching, so a long drag does not build up an
		// unbounded momentum.
		NGUIMath.SpringDampen(ref _rotateMomentum, kDampenStrength, deltaTime);
		NGUIMath.SpringDampen(ref _panMomentum, kDampenStrength, deltaTime);
	}

	// ############################
	// Camera Tween Methods

	public void AnimateFocusWorldPositionTo(Vector3 targetWorldPos)
	{
		AnimateFocusWorldPositionTo(targetWorldPos, ZoomPercent);
	}

	public void AnimateFocusWorldPositionTo(Vector3 targetWorldPos, float newZoomPercent)
	{
		float duration = GetCameraMoveDuration(FocusPointTransform.position, targetWorldPos);
		StartCoroutine(CoroutineAnimateFocusWorldPositionTo(targetWorldPos, newZoomPercent, duration));
	}

	public IEnumerator CoroutineAnimateFocusWorldPositionTo(Vector3 worldPosition)
	{
		yield return StartCoroutine(CoroutineAnimateFocusWorldPositionTo(worldPosition, ZoomPercent));
	}

	public IEnumerator CoroutineAnimateFocusWorldPositionTo(Vector3 worldPosition, float zoomPercent)
	{
		float duration = GetCameraMoveDuration(FocusPointTransform.position, worldPosition);
		yield return StartCoroutine(CoroutineAnimateFocusWorldPositionTo(worldPosition, zoomPercent, duration));
	}

	/// <summary>
	/// Sets the flag first, so Update ignores input during the one-frame delay before the focus
	/// point moves.
	/// </summary>
	public IEnumerator CoroutineAnimateFocusWorldPositionTo(Vector3 worldPosition, float zoomPercent, float duration)
   {
		_isAnimatingCamera = true;

		// Keeps the focus point's own height. Only x and z follow the target.
		Vector3 newFocusPos = new Vector3(worldPosition.x, FocusPointTransform.position.y, worldPosition.z);
		yield return null;
		FocusPointTransform.position = newFocusPos;

		SetCameraZoom(zoomPercent);
		UpdateGoal();

		_tweenTransform.duration = duration;
		// The tween starts from the camera's current pose, so an interrupted animation resumes
		// without a jump.
		SyncStartTweenPosition();
		FENVIBEXTools.StartTween(_tweenTransform, TransformTweenStart, zoomGoal);

        yield return new WaitForSeconds(duration);

		UpdateGoal();

		_isAnimatingCamera = false;
	}

	public IEnumerator CoroutineAnimateCameraToTransform(Transform goalTransform, float dur)
	{
		_isAnimatingCamera = true;
		_tweenTransform.duration = dur;
		SyncStartTweenPosition();

		FENVIBEXTools.StartTween(_tweenTransform, TransformTweenStart, goalTransform);
        yield return new WaitForSeconds(dur);

		UpdateGoal();
		_isAnimatingCamera = false;
	}

	/// <summary>
	/// Input stays blocked until the unit stops moving or is destroyed. The camera snaps to the
	/// unit each frame instead of tweening.
	/// </summary>
	public IEnumerator CoroutineTrackUnit(UnitController unit)
	{
		if( unit == null )
		{
			yield break;
		}

		_blockInput = true;
		_isAnimatingCamera = true;

		Vector3 flatPos = new Vector3(0f, FocusPointTransform.position.y, 0f);
		while ( unit != null &&
		        unit.IsMoving)
		{
			flatPos.x = unit.transform.position.x;
			flatPos.z = unit.transform.position.z;
			FocusPointTransform.position = flatPos;
			ForceCameraToGoal();

			yield return null;
		}
		
		_blockInput = false;
		_isAnimatingCamera = false;

		yield break;
	}

	public IEnumerator CoroutineFrameBattlefield(IList<Vector3> worldPositionsInFrame, float duration)
	{
		if (worldPositionsInFrame == null)
		{
			yield break;
		}

		_isAnimatingCamera = true;
		
		// Only the x extremes are tracked here. The centre comes from the average.
		Vector3 minXPos = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 maxXPos = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		
		Vector3 averagePosition = Vector3.zero;
		foreach(Vector3 worldPos in worldPositionsInFrame)
		{
			if (worldPos.x < minXPos.x)
			{
				minXPos = worldPos;
			}
			if (worldPos.x > maxXPos.x)
			{
				maxXPos = worldPos;
			}
			
			averagePosition += worldPos;
		}
		
		// An empty list divides by zero here and gives a NaN focus position.
		averagePosition /= worldPositionsInFrame.Count;
		
		FlattenWorldPoint(ref averagePosition);
		
		FocusPointTransform.position = averagePosition;
		
		// Get the current ProjectionVector (Current Camera Angle)
		Vector3 projectionVector = GetBattlefieldProjectionVector();
		// The goal should be starting the battle with our bases pointed towards the camera
		PlayerController currentPlayer = GameController.Instance.CurrentMission.IsPassAndPlay ? 
										GameController.Instance.CurrentPlayer : 
										GameController.Instance.LocalPlayer;
		Vector3 playerSideVector = currentPlayer.Data.UseAltCamera ? -Vector3.forward : Vector3.forward;
		float angleToPlayerSide = Vector3.Angle(playerSideVector, projectionVector);
		
		// Past 90 degrees the opposite side is nearer, so the camera turns by the supplementary
		// angle instead. At 150 degrees it turns 30, not 150.
		if( angleToPlayerSide > 90 )
		{
			playerSideVector = -playerSideVector;
			angleToPlayerSide = kAltPlayerRotationOffset - angleToPlayerSide;
		}
		
		// The sign of the cross product's y picks the turn direction, so the shorter way round is
		// used.
		if(Vector3.Cross(projectionVector, playerSideVector).y < 0 )
		{
			angleToPlayerSide = -angleToPlayerSide;
		}
		
		Quaternion neededRotation = GetOrbitQuat(angleToPlayerSide);
		
		FocusPointTransform.rotation = neededRotation;
		
		float zoomPercent = 0.2f;
		SetCameraZoom(zoomPercent);
		UpdateGoal();
		
		SyncStartTweenPosition();
		_tweenTransform.duration = GetCameraMoveDuration(MainCamParentTransform.position, zoomGoal.position, 3f);
		FENVIBEXTools.StartTween(_tweenTransform, TransformTweenStart, zoomGoal);
		yield return new WaitForSeconds(_tweenTransform.duration);

		UpdateGoal();
		
		_isAnimatingCamera = false;
		yield break;
	}

	public IEnumerator CoroutineFrameCombat(Vector3 worldPosAttacker, Vector3 worldPosDefender)
	{
		return CoroutineFrameCombat(worldPosAttacker, worldPosDefender, -1f);
	}

	// Gets the direction projected against the World XZ Plane pointing away from the Focus Point and towards the Camera pov
    Vector3 GetBattlefieldProjectionVector()
	{
		Vector3 localToPointVector = (FocusPointTransform.position - zoomGoal.position);
		// Removes the vertical part of the focus-to-goal vector and negates it. What is left is a
		// flat direction from the focus toward the camera.
		return -(localToPointVector - Vector3.Dot(localToPointVector, Vector3.up) * Vector3.up);
	}

	public IEnumerator CoroutineFrameCombat(Vector3 worldPosAttacker, Vector3 worldPosDefender, float duration)
	{
		_blockInput = true;
		_isAnimatingCamera = true;
		
		// Set Focus Point to between the two units
		Vector3 midPoint = Vector3.Lerp(worldPosAttacker, worldPosDefender, .5f);
		FlattenWorldPoint(ref midPoint);
		FocusPointTransform.position = midPoint;
		
		// Get the flat-world projection vector of local space (FocusPointTransform space) to our FocusPoint
		Vector3 projectionVector = GetBattlefieldProjectionVector();
				
		// Get the vector from our focus position to the defender
		Vector3 midPointToDefender = worldPosDefender - midPoint;
		// This is perpendicular to the attacker-defender line on the ground, so the camera looks
		// across the fight and shows both units side by side.
		Vector3 perpCombatVector = Vector3.Cross(midPointToDefender, Vector3.up);
		
		// If we have a clear angle with the camera we want it to aimed at the combat
		float amountToRotate = Vector3.Angle(perpCombatVector, projectionVector);
		
		if (amountToRotate > 90)
		{ // If the angle is obtuse, flip the combat vector and use the supplementary angle
			
			perpCombatVector = -perpCombatVector;
			amountToRotate = kAltPlayerRotationOffset - amountToRotate;
		}
		
		Vector3 projCrossPerp = Vector3.Cross(projectionVector, perpCombatVector);
		
		bool addAmount = projCrossPerp.y > 0;
		if( !addAmount ) amountToRotate = -amountToRotate;
		
		FocusPointTransform.rotation = GetOrbitQuat(amountToRotate);
		
		// Set the zoom-y-ness to how far the units are.
		float distance = (worldPosAttacker - worldPosDefender).magnitude / HexBoard.HexSize;
		
		// Units 0 hexes apart give full zoom and 18 hexes give 0. Past 18 hexes SetCameraZoom
		// clamps it to 0. Example: 9 hexes gives 0.5.
		float zoomPercent = 1.0f - (distance / 18.0f);
		SetCameraZoom(zoomPercent);
		UpdateGoal();
		
		// Zoom camera using goal
		if( duration > 0 )
		{
			_tweenTransform.duration = duration;
		}
		else
		{
			_tweenTransform.duration = GetCameraMoveDuration(MainCamParentTransform.position, zoomGoal.position, 4.0f);
		}
		// The collider height is saved here and restored after the tween.
		float originalHeight = CameraCollider.height;

		SyncStartTweenPosition();
		FENVIBEXTools.StartTween(_tweenTransform, TransformTweenStart, zoomGoal);
		yield return new WaitForSeconds(_tweenTransform.duration);

		UpdateGoal();
		CameraCollider.height = originalHeight;
		_blockInput = false;
		_isAnimatingCamera = false;
		yield break;
	}

	public bool IsPointCloseToMiddleOfFrame(Vector3 worldPos)
	{
		float framePercent = 0.25f;
		return IsPointCloseToMiddleOfFrame(worldPos, framePercent);
	}

	public bool IsPointCloseToMiddleOfFrame(Vector3 worldPos, float framePercent)
	{
		// Checks whether the point lies within the middle of the camera's frame
		Vector3 screenPos = MainCamera.WorldToScreenPoint(worldPos);
		float cameraTouchX =  screenPos.x / Screen.width;
		float cameraTouchY =  screenPos.y / Screen.height;
		// framePercent is the margin on each side. 0.25 accepts only the middle half of the screen
		// on each axis.
		return (cameraTouchX > framePercent) && (cameraTouchX < (1 - framePercent) && (cameraTouchY > framePercent) && (cameraTouchY < (1 - framePercent)));
	}

	public void AnimateToStartPosition(PlayerController player)
	{
		StartCoroutine(CoroutineAnimateToStartPosition(player));
	}
		
	public IEnumerator CoroutineAnimateToStartPosition(PlayerController player)
	{   
		if ( player == null )
		{
			yield break;
		}
		
		ResetCameraToPlayer(player);
		
		Transform goalTransform = null;
		goalTransform = player.Data.UseAltCamera ? StartPosition1 : StartPosition0;
		
		ZoomPercent = 0.0f;
		yield return StartCoroutine(CoroutineAnimateCameraToTransform(goalTransform, kTacticalTransitionDur));
	}
    	
	public IEnumerator CoroutineAnimateToCCPosition(PlayerController player)
	{
		if ( player == null )
		{
			yield break;
		}
		
		Transform goalTransform = player.Data.UseAltCamera ? CCPosition1 : CCPosition0;
		yield return StartCoroutine(CoroutineAnimateFocusWorldPositionTo(goalTransform.position, 0f));
    }

	// Force the camera to face the board from the player's side
	public void ResetCameraToPlayer(PlayerController player)
	{
		if ( player == null )
		{
			return;
		}

		// In pass-and-play the camera faces from the given player's side. Otherwise it always
		// faces from the local player's side.
		PlayerController localPlayer = GameController.Instance.CurrentMission.IsPassAndPlay ?
											player :
											GameController.Instance.LocalPlayer;

		if( localPlayer.Data.UseAltCamera)
		{
			FocusPointTransform.localRotation = Quaternion.Euler( new Vector3(45f, kAltPlayerRotationOffset, 0f) );
		}
		else
		{
			FocusPointTransform.localRotation = Quaternion.Euler( new Vector3(45f, 0f, 0f ) );
		}

		HexBoardView boardView = HexBoard.BoardView;
		if( boardView != null )
		{
			FocusPointTransform.position = boardView.Center.position;
		}
    }
	
	// ############################
	// Camera Shake Methods

	// Shake the camera randomly for the given duration
	public void ShakeCamera(float shakeFactor, float duration = 0.2f)
	{
		StartCoroutine(CoroutineShakeCamera(shakeFactor, duration));
	}

	// #############################
	// Event Subscription Methods

	public void RegisterMoveEventForCameraFidelty(CameraMoveFidelity fidelity, Action delegateMethod)
	{
		switch(fidelity)
		{
		case(CameraMoveFidelity.DoneMoving):
			// Removing before adding stops a delegate registered twice from firing twice.
			// LowResolution registers nothing.
			MovingDone -= delegateMethod;
			MovingDone += delegateMethod;
			break;
		case(CameraMoveFidelity.EveryFrame):
			Moved -= delegateMethod;
			Moved += delegateMethod;
			break;
		}
	}

	public void UnregisterMoveEvent(Action delegateMethod)
	{
		MovingDone -= delegateMethod; 
		Moved -= delegateMethod;
	}

////////////
// Private

	void ResetTouchData ()
	{
		// A negative pinch distance makes the next two-finger frame re-seed its baselines.
		firstTouch = true; _prevPinchDistance = _startThresholdDistance = -1;
	}
	
	void MoveWithinBoundsX (float moveX)
	{
		MoveWithinBounds (new Vector3(moveX, 0f, 0f));
	}

	// Move the camera within the bounds that it has....
	void MoveWithinBounds (Vector3 translationVector)
	{
		// If we are animating, stop the current animation before we do anything else
		if(_isAnimatingCamera)
		{
			StopTween(true);
		}
		
		// The alt camera is turned 180 degrees, so the pan direction is inverted.
		if(_useAltCamera)	// If we are using our alternate camera, invert our movement
		{
			translationVector *= -1;
		}
		
		FocusPointTransform.Translate(translationVector);

		RestrictFocusPointWithinBounds();
		SetCameraZoom(ZoomPercent);
		ForceCameraToGoal();
	}


	void RestrictFocusPointWithinBounds() {

		Vector3 curPosition = FocusPointTransform.position;
		curPosition.x = Mathf.Clamp (curPosition.x, _curZoomBounds.xMin, _curZoomBounds.xMax);
		// The focus point is always kept at height 0.
		curPosition.y = 0;
		curPosition.z = Mathf.Clamp (curPosition.z, _curZoomBounds.yMin, _curZoomBounds.yMax);

		FocusPointTransform.position = curPosition;
	}

	public IEnumerator CoroutineOrbitCamera(float speed)
	{
		// Never ends by itself. The caller has to stop the coroutine.
		while(true) {
			OrbitCamera (speed * Time.deltaTime);
			yield return null;
		}
	}

	void OrbitCamera (float amt)
	{
		FocusPointTransform.rotation = GetOrbitQuat(amt);
		ForceCameraToGoal();
	}
	
	Quaternion GetOrbitQuat(float amt)
	{
		Vector3 eulers = new Vector3(FocusPointTransform.rotation.eulerAngles.x, FocusPointTransform.rotation.eulerAngles.y, FocusPointTransform.rotation.eulerAngles.z);
		eulers.y += amt;
		// Euler angles come back in [0, 360). This wraps a negative result back into that range.
		if( eulers.y < 0 ) eulers.y += 360f;
		
		if( this.MaxOrbitAngle > 0 )
		{
			// Limits orbiting to MaxOrbitAngle on either side of 0. Angles below 180 clamp to
			// MaxOrbitAngle and angles above 180 clamp to 360 - MaxOrbitAngle. A value of 0 or
			// less turns the limit off.
			if (eulers.y < kAltPlayerRotationOffset && eulers.y > MaxOrbitAngle)
			{
				eulers.y = MaxOrbitAngle;
			}
			if (eulers.y > kAltPlayerRotationOffset && (360f - eulers.y) > MaxOrbitAngle)
			{
				eulers.y = (360f - MaxOrbitAngle);
			}
		}
		
		return Quaternion.Euler(eulers);
	}

	/// <summary>
	/// Simple method for moving the local zoom positions
	/// </summary>
	private void UpdateGoal()
	{
		// ZoomPercent 0 places the goal at zoomFar and 1 at zoomClose.
		zoomGoal.position = Vector3.Lerp(zoomFar.position, zoomClose.position, ZoomPercent);
		zoomGoal.LookAt(FocusPointTransform);
	}
	
	private void SetCameraZoom(float newPercent)
	{
		ZoomPercent = Mathf.Clamp(newPercent, 0f, 1f);
		// Pan speed scales from 0.02 fully zoomed out down to 0.007 fully zoomed in, so panning
		// feels similar at every zoom.
		_zoomPanModifier = kMoveSpeed* Mathf.Lerp(.35f, 1f, 1f- ZoomPercent);

		// Update our movement bounds based on where we are Zoomed
		float newWidth = RectMoveBounds.width * (ZoomPercent * 0.4f + 0.6f);
		float newHeight = RectMoveBounds.height * (ZoomPercent * 0.4f + 0.6f);

		_curZoomBounds.x = RectMoveBounds.center.x - (newWidth / 2);
		_curZoomBounds.y = RectMoveBounds.center.y - (newHeight / 2);
		_curZoomBounds.width = newWidth;
		_curZoomBounds.height = newHeight;


		RestrictFocusPointWithinBounds();
	}
    
	void ForceCameraToGoal()
	{
		// A direct placement overrides any tween still running, and the focus point stays where it
		// is.
		if (_tweenTransform.enabled)
		{
			StopTween(false);
		}
		
		UpdateGoal();
		
		MainCamParentTransform.position = zoomGoal.position;
		MainCamParentTransform.rotation = zoomGoal.rotation;
		
		_wasMoved = true;
		
	}

	float DetermineTouchesAngle(Touch pt1, Touch pt2)
	{
		Vector2 difference = pt2.position - pt1.position;
		float angle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
		
		return angle;
	}

	void OnNewPlayerTrigger(PlayerController newPlayer)
	{
		PlayerController curPlayer = GameController.Instance.CurrentPlayer;

		if(curPlayer == null || curPlayer.Data == null)
		{
			return;
		}

		ResetCameraToPlayer( curPlayer );
	}

	private bool IsInteractingWithUI(Vector3 screenPos)
	{
		Ray cameraRay = _uiCamera.camera.ScreenPointToRay(screenPos);
		// Straight back raycast to see if we are performing with UI
		
		if( _isDragging)
		{
			return true;
		}
		
		return Physics.Raycast(cameraRay, float.PositiveInfinity, uiLayer.value);
	}

	private void StopTween(bool findNewCameraOrientation)
	{
		_isAnimatingCamera = false;

		// Stop the active Camera Tween
        if (_tweenTransform.enabled)
        {
			_tweenTransform.enabled = false;

			// Find the location our camera is pointing at and focus there. This is expected behaviour if our tween is ended early
			if (findNewCameraOrientation)
			{
				RaycastHit hit;
				Vector3 hitPoint = Vector3.zero;
				// If the raycast misses the ground, the focus point keeps its position.
				if (Physics.Raycast(MainCamParentTransform.position, MainCamParentTransform.forward, out hit, float.PositiveInfinity, (int)groundLayer))
				{
					hitPoint = hit.point;
					FocusPointTransform.position = hitPoint;
				}
			}
        }

	}

	static float GetCameraMoveDuration(float distance, float maxDuration)
	{
		// 20 world units per second, clamped to at least 0.75s. A 10-unit move still takes 0.75s,
		// and a 100-unit move caps at maxDuration.
		float duration = distance / 20f;
		duration = Mathf.Clamp(duration, 0.75f, maxDuration);
		return duration;
	}

	static float GetCameraMoveDuration(Vector3 start, Vector3 end, float maxDuration = 4f)
	{
		float distance = Vector3.Magnitude(end - start);
		return GetCameraMoveDuration(distance, maxDuration);
	}

	/// <summary>
	/// Adjusts the worldPoint passed so that it's at the same altitude as our FocusPointTransform
	/// </summary>
	///
	void FlattenWorldPoint(ref Vector3 worldPoint)
	{
		worldPoint.y = FocusPointTransform.position.y;
	}

	/// <summary>
	/// Returns the position in world space that we are aimed at within the curret playable layer
	/// passed a screen position
	/// </summary>
	/// <returns><c>true</c>, the FocusPoint as hit the ground, or <c>false</c> the ground has not been successfully hit.</returns>
	/// <param name="screenPos">Screen position</param>
	/// <param name="worldPos">World position</param>
	bool GetGroundPoint(Vector3 screenPos, out Vector3 worldPos)
	{
		worldPos = Vector3.zero;
		
		RaycastHit hit;
		if(!Physics.Raycast(MainCamera.ScreenPointToRay(screenPos), out hit, float.PositiveInfinity, (int) groundLayer))
		{
			return false;
		}

		worldPos = hit.point;
		return true;
		
	}

	IEnumerator CoroutineShakeCamera(float shakeFactor, float duration)
	{
		Vector3 startingLocalPosition = MainCamera.transform.localPosition;
		
		float startTime = Time.time;
		float percentageComplete = 0;
		
		// Runs at least one frame. Offsets are measured from the starting local position so they
		// never accumulate, and the last line puts the camera back.
		while( percentageComplete <= 1)
		{
			MainCamera.transform.localPosition = startingLocalPosition + UnityEngine.Random.insideUnitSphere * shakeFactor;
			
			percentageComplete = (Time.time - startTime) / duration;
			
			yield return null;
		}
		
		MainCamera.transform.localPosition = startingLocalPosition;
	}
	
	// Get our Tween Start to our Camera Start, also the starting rotation
	void SyncStartTweenPosition()
    {
        TransformTweenStart.position = MainCamParentTransform.position;
        TransformTweenStart.rotation = MainCamParentTransform.rotation;
        TransformTweenStart.localScale = MainCamParentTransform.localScale;
    }

	void TouchOrbit(Touch finger1, Touch finger2)
	{
		// Determine the angle to see if we should enable our angling
		_curOrbitAngle = DetermineTouchesAngle(finger1, finger2);
		if (!_freeOrbit)
		{
			// If we are orbiting past the threshold, alow our angling.
			if (Mathf.Abs(Mathf.DeltaAngle(_startOrbitAngle, _curOrbitAngle)) > _orbitThreshold)
			{
				_freeOrbit = true;
				_lastOrbitAngle = _curOrbitAngle;
			}
		}
		else
		{
			// Orbit the camera around the area
			float orbitAmount = Mathf.DeltaAngle(_lastOrbitAngle, _curOrbitAngle);
			OrbitCamera(orbitAmount*kOrbitScaler);
			_rotateMomentum = Vector2.Lerp(_rotateMomentum, _rotateMomentum + kMomentumAmount*Vector2.one*orbitAmount, .67f);

			_lastOrbitAngle = _curOrbitAngle;

		}
	}

	void TouchZoom(float curDistance, Touch finger1, Touch finger2)
	{
		// Pinching outward increases ZoomPercent (zooms in). 100 pixels of spread change it by
		// 0.2.
		_deltaZoom = (curDistance - _prevPinchDistance) * kZoomSpeed;
		
		SetCameraZoom(ZoomPercent + _deltaZoom);
		ForceCameraToGoal();
		
		if (_startThresholdDistance< 0 && ZoomPercent < kZoomTacticalPercent)
		{
			_startThresholdDistance = curDistance;
		}
	}
}
