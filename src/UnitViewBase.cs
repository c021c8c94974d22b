/*
 * Presents a unit that belongs to the UnitController on the parent transform. It moves the unit
 * along A* paths through a temporary Move component, plays attack, damage and idle animations, and
 * turns the unit toward targets. It also swaps outline and dissolve materials, sinks dead models
 * below the board and raises revived ones. Public calls start coroutines on this MonoBehaviour,
 * and the _isMoving and _isAttacking flags let MoveTo and Attack refuse work while the unit is
 * busy. Ranged attacks count outstanding projectiles and end when the count reaches zero or a
 * timeout passes. Subclasses supply rotation, animation playback, damage reactions, outline
 * renderers and range-attack setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class UnitViewBase : MonoBehaviour
{
    protected const float kBeatDurationBeforeSink = 1f;
    /// <summary>
    /// Angle in degrees; in UnitViewSingle a combat turn larger than this plays the Walk animation
    /// while rotating.
    /// </summary>
    protected const float kUseWalkRotationAngleLimit = 3f;
    public   const float kDeathDuration = 2f;
    /// <summary>
    /// Hiding moves models one unit down in local space, and revealing moves them up by the
    /// negation of this offset.
    /// </summary>
    private static readonly Vector3 kDeltaHide    = Vector3.down;

    public float RunningSpeed = 4.0f;
    public bool  FaceTargetInCombat = true;

    /// <summary>
    /// True while registered projectile origins have not yet reported a hit; OnProjectileHit counts
    /// them down.
    /// </summary>
    public bool WaitOnRangeAttack
    {
        get { return _numPendingRangeAttacks > 0; }
    }

    public bool IsMoving
    {
        get { return _isMoving;}
    }

    /// <summary>
    /// True from the start of CoroutineHideDeadUnits(list) until one frame after the dead models
    /// are deactivated.
    /// </summary>
    public bool IsRemovingUnit
    {
        get { return _isRemovingUnit; }
    }

    public UnitSingleAnimController.UnitAnimationState DefaultRunAnimation
    {
        get { return _defaultRunAnimation; }
    }

    [SerializeField] UnitSingleAnimController.UnitAnimationState _defaultRunAnimation = UnitSingleAnimController.UnitAnimationState.Run;

    //private
    private  bool     _isMoving = false;
    protected bool    _isAttacking = false;
    private  bool     _isRemovingUnit = false;
    private  System.Action _moveFinishedDelegate;
    protected UnitController _unitParent;
    private   UnitHealthPips _healthPips;
    /// <summary>
    /// Incremented once per ProjectileOrigin registered by RegisterRangeAttack and decremented per
    /// hit; CoroutineBeginAttack resets it to zero after a timed-out ranged wait.
    /// </summary>
    private   int     _numPendingRangeAttacks = 0;
    /// <summary>
    /// Reference count of outline requests; materials switch only when it crosses between zero and
    /// nonzero.
    /// </summary>
    [SerializeField] int _numOutlinesRequested = 0;

    /// <summary>
    /// Runs in Awake so that _unitParent and _healthPips are set before Start calls
    /// InitializeUnitColors, which reads unit data.
    /// </summary>
    private void Awake()
    {
        InitializeView();
    }

    private void Start()
    {
        InitializeUnitColors();
    }

    // animToUse only gets used the path doesn't end (aka the unit is performing an 
    // attack of opportunity and wants to keep running)
    public void MoveTo(List<AStarNode> path, System.Action finishedDelegate, UnitSingleAnimController.UnitAnimationState animToUse = UnitSingleAnimController.UnitAnimationState.Run)
    {
        // A null path is ignored: no delegate is stored and finishedDelegate is never called.
        if (path == null)
        {
            return;
        }
        
        // Attacking blocks a move, and the delegate is not called in that case either.
        if (this._isAttacking)
        {
            DebugBehaviour.Log("Cannot MoveTo, Unit is busy. Moving: " + _isMoving + " Attacking: " + _isAttacking);
            return;
        }

        // Stored before branching, so redirecting a unit that is already moving replaces the
        // previous caller's delegate; OnMoveFinished calls only the latest one.
        _moveFinishedDelegate = finishedDelegate;

        // Already running: the existing Move component on the parent gets the new path, and the
        // current animation and the _isMoving flag stay as they are.
        if (_isMoving)
        {
            Move move = _unitParent.GetComponent<Move>();
            if (move != null)
            {
                move.ChangePath(path);
            }
            else
            {
                DebugBehaviour.LogError("UnitView: IsMoving flag is true, but we don't have a Move Component");
                return;
            }
        }
        else
        {
            // The animation is set before the Move component is added, and the flag is raised
            // last; OnMoveFinished clears it.
            SetUnitAnimation(animToUse, true);
            MoveAlongPath(path);
            _isMoving = true;
        }
    }

    // All subclasses should call this to initialize their instance variables
    protected virtual void InitializeView()
    {
        // The view must be a child of a GameObject carrying UnitController, because every later
        // use of _unitParent depends on this lookup. Health pips are optional, and SetHealthPips
        // tolerates their absence.
        _unitParent = transform.parent.GetComponent<UnitController>();
        _healthPips = GetComponentInChildren<UnitHealthPips>();
    }
    
    public void Attack(Vector3 point, System.Action<UnitViewBase> finishedDelegate)
    {
        // A busy unit refuses at once and reports null instead of this view, so the caller can
        // tell that the attack did not happen.
        if (this._isMoving || this._isAttacking)
        {
            finishedDelegate(null);
            return;
        }
   
        // Ranged units register their projectile origins before the attack coroutine starts, so
        // hits can already be counted while it waits.
        if((_unitParent.UnitData != null) && _unitParent.UnitData.IsRanged)
        {
            InitializeRangeAttack(point);
        }
        
        StartCoroutine(CoroutineBeginAttack(point, finishedDelegate));
    }

    public     void ApplyDamage(int damage, bool animate, System.Action finishedDelegate)
    {
        StartCoroutine(CoroutineApplyDamage(damage, animate, finishedDelegate));
    }

    public void UnitsLookAtSmooth(Vector3 worldPos)
    {
        StartCoroutine(CoroutineLookAtSmooth(worldPos)); 
    }

    /// <summary>
    /// Turns the unit toward the target over a fixed 0.5 seconds, using the out vector the subclass
    /// chooses; ends immediately when FaceTargetInCombat is off.
    /// </summary>
    public IEnumerator CoroutineCombatAlignUnit(Vector3 worldTargetPos)
    {
        if(!this.FaceTargetInCombat)
        {
            yield break;
        }

        Vector3 angleOfAttack = worldTargetPos - this.transform.position;
        Vector3 closestOutVector = GetClosestOutVectorForCombat(angleOfAttack);
        float animationDuration = 0.5f;

        yield return StartCoroutine(CoroutineAnimateCombatAlignment(closestOutVector, angleOfAttack, animationDuration));
    }

    public void LookAt(Vector3 worldPos, float t = 1f)
    {
        Vector3 pointingVector = worldPos - this.transform.position;
        // Skipped when the target is at the unit's own position, because a zero vector has no look
        // rotation.
        if (pointingVector != Vector3.zero)
        {
            Look(Quaternion.LookRotation(pointingVector), t);
        }
    }

    // returns duration of the new animation
    public float SetUnitAnimation(UnitSingleAnimController.UnitAnimationState newAnim, bool syncAnimation = true)
    {
        // The duration comes from unit data whether or not the animation actually starts;
        // CoroutineBeginAttack treats a value above zero as melee and zero or less as ranged.
        float animDuration = _unitParent.UnitData.GetAnimationWaitDuration(newAnim);

        // Unity cannot start coroutines on an inactive object, so an inactive view only returns
        // the duration.
        if(this.gameObject != null && this.gameObject.activeInHierarchy)
        {
            StartCoroutine(CoroutineSetUnitAnimation(newAnim, syncAnimation));
        }

        return animDuration;
    }

    protected Material[] GetOutlineMaterials(bool isOutlined)
    {
        // Returns null when no material set exists, and UpdateUnitRenderersWithMats then leaves
        // the renderers unchanged.
        if(UnitManager.UnitMats != null)
        {
            return UnitManager.UnitMats.GetSharedMaterialsForUnitTypeAndPlayer(_unitParent.UnitData.UnitID, _unitParent.UnitData.PlayerID,
                (isOutlined) ? UnitMaterials.MaterialType.Outline : UnitMaterials.MaterialType.Normal);
        }
        return null;
    }

    public void SetOutlineVisible(bool isVisible)
    {
        int prevNumReq = _numOutlinesRequested;

        if(isVisible)
        {
            _numOutlinesRequested++;
        }
        else
        {
            _numOutlinesRequested = Mathf.Max(0, _numOutlinesRequested - 1);
        }

        // Only a change between zero and nonzero swaps materials. Example: requests going 0→1
        // apply the outline, 1→2 and 2→1 return here, and 1→0 restores the normal materials. A
        // release at zero stays at zero and reapplies the normal materials.
        if(prevNumReq > 0 && _numOutlinesRequested > 0)
        {
            // no change
            return;
        }

        Material[] newMats = GetOutlineMaterials(_numOutlinesRequested > 0);
        ImplSetOutlineVisible(newMats);
    }

    public void SetHealthPips(bool isVisible)
    {
        if(_healthPips == null)
        {
            return;
        }
        _healthPips.gameObject.SetActive(isVisible);
    }

    public virtual void SetModelVisibility(bool isVisible){}

    protected static void UpdateUnitRenderersWithMats(UnitSingleAnimController unitWithRenderers, Material[] newMats)
    {
        if(newMats == null)
        {
            return;
        }

        if(unitWithRenderers != null)
        {
            Renderer[] renderers = null;

            if(unitWithRenderers.IdleGameObject != null)
            {
                // The true argument includes inactive children, so both the idle and moving models
                // are updated even while hidden.
                renderers = unitWithRenderers.IdleGameObject.GetComponentsInChildren<Renderer>(true);
                if(renderers != null)
                {
                    foreach(Renderer rend in renderers)
                    {
                        // Only mesh and skinned mesh renderers take unit materials; other renderer
                        // kinds keep their own.
                        if(rend is MeshRenderer || rend is SkinnedMeshRenderer)
                        {
                            // The same shared array goes to every renderer, so all renderers get
                            // identical materials per slot.
                            rend.sharedMaterials = newMats;
                        }
                    }
                }
            }
            if(unitWithRenderers.MovingGameObject != null)
            {
                renderers = unitWithRenderers.MovingGameObject.GetComponentsInChildren<Renderer>(true);
                if(renderers != null)
                {
                    foreach(Renderer rend in renderers)
                    {
                        if(rend is MeshRenderer || rend is SkinnedMeshRenderer)
                        {
                            rend.sharedMaterials = newMats;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reveal sequence: activate each model, drop it one unit below the board, fade its dissolve
    /// material in, raise it back up over 1.3 seconds, then restore the normal materials.
    /// </summary>
    public IEnumerator CoroutineShowRevivedUnits(List<UnitSingleAnimController> revivedUnits)
    {
        if((revivedUnits == null) || (revivedUnits.Count == 0))
        {
            yield break;
        }

        List<Material> materialsToAnimate = new List<Material>();
        List<Renderer> renderersToReset   = new List<Renderer>();

        foreach(UnitSingleAnimController unit in revivedUnits)
        {
            if(!unit.gameObject.activeInHierarchy)
            {
                unit.gameObject.SetActive(true);
            }

            // Local y becomes -1, so the upward translation by one unit ends at local y zero.
            PlaceTransformJustBelowBoard(unit.transform);

            Renderer[] renderers = unit.MovingGameObject.GetComponentsInChildren<Renderer>(true);
            if(renderers != null)
            {
                for(int i = 0; i < renderers.Length; i++)
                {
                    if(UnitManager.UnitMats != null)
                    {
                        // Assigning renderer.materials gives this renderer its own material
                        // instances, so animating them below does not change other objects that
                        // use the shared materials.
                        renderers[i].materials = UnitManager.UnitMats.GetSharedMaterialsForUnitTypeAndPlayer(_unitParent.UnitData.UnitID, _unitParent.UnitData.PlayerID, UnitMaterials.MaterialType.Dissolve);
                    }
                    // Only the first material instance of each renderer is collected for the fade.
                    materialsToAnimate.Add(renderers[i].material);
                    renderersToReset.Add(renderers[i]);
                }
            }
        }

        // Started without waiting, so the fade and the rise overlap; the rise begins 0.2 seconds
        // later.
        StartCoroutine(CoroutineAnimateMaterials(materialsToAnimate, false));

        yield return new WaitForSeconds(0.2f);
        
        yield return StartCoroutine(CoroutineTranslateModels(revivedUnits, false, 1.3f));

        if(UnitManager.UnitMats != null)
        {
            foreach(Renderer rend in renderersToReset)
            {
                rend.materials = UnitManager.UnitMats.GetSharedMaterialsForUnitTypeAndPlayer(_unitParent.UnitData.UnitID, _unitParent.UnitData.PlayerID, UnitMaterials.MaterialType.Normal);
            }
        }
    }

    protected IEnumerator CoroutineHideDeadUnits(List<UnitSingleAnimController> deadUnits)
    {
        if( (deadUnits == null) || (deadUnits.Count == 0) )
        {
            yield break;
        }

        _isRemovingUnit = true;
        
        List<Material> materialsToAnimate = new List<Material>();

        foreach(UnitSingleAnimController deadUnit in deadUnits)
        {
            // Models that are already inactive or have no moving object are not dissolved, but
            // they are still sunk, reparented and deactivated below.
            if(deadUnit.gameObject.activeInHierarchy && deadUnit.MovingGameObject != null)
            {
                Renderer[] renderers = deadUnit.MovingGameObject.GetComponentsInChildren<Renderer>(true);
                if(renderers != null && UnitManager.UnitMats != null)
                {
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        renderers[i].materials = UnitManager.UnitMats.GetSharedMaterialsForUnitTypeAndPlayer(_unitParent.UnitData.UnitID, _unitParent.UnitData.PlayerID, UnitMaterials.MaterialType.Dissolve);
                        materialsToAnimate.Add(renderers[i].material);
                    }
                }
            }
        }

        StartCoroutine(CoroutineAnimateMaterials(materialsToAnimate, true));

        yield return new WaitForSeconds(0.2f);
        
        // Waits for the one-unit sink to finish; the fade started above keeps running on its own.
        yield return StartCoroutine(CoroutineTranslateModels(deadUnits, true, 1.3f));
        
        // When the whole unit is dead, its rigidbody is moved far below the scene.
        if(_unitParent.UnitData.IsDead)
        {
            Rigidbody physicBody = gameObject.rigidbody;
            if(physicBody != null)
            {
                physicBody.MovePosition(new Vector3(0.0f, -1000.0f, 0.0f));
            }
        }

        for(int i = 0; i < deadUnits.Count; i++)
        {
            if(deadUnits[i] != null)
            {
                // Each model is reparented under this view, reset to local y -1 and deactivated,
                // which is the state CoroutineShowRevivedUnits starts from.
                deadUnits[i].gameObject.transform.parent = transform;
                PlaceTransformJustBelowBoard(deadUnits[i].transform);
                deadUnits[i].gameObject.SetActive(false);
            }
        }
        
        // One extra frame passes before IsRemovingUnit turns false.
        yield return null;
        _isRemovingUnit = false;
    }

    private static void PlaceTransformJustBelowBoard(Transform transformToMove)
    {
        transformToMove.localPosition = new Vector3(transformToMove.localPosition.x, -1.0f, transformToMove.localPosition.z);
    }
    
    private static IEnumerator CoroutineAnimateMaterials(List<Material> materialsToAnimate, bool isDissolving)
    {
        if((materialsToAnimate == null) || (materialsToAnimate.Count == 0))
        {
            yield break;
        }
        
        // The cutoff does not start at zero; it starts at 0.3 and then grows by 1/3 per second.
        const float waitTimeBeforeDissolve = 0.3f;
        const float dissolveTime = 3f;
        
        float startTime = Time.time;
        float dissolveProgress = waitTimeBeforeDissolve;
        // Progress is elapsed/3 + 0.3, so the loop ends once more than 2.1 seconds have passed.
        // Dissolving drives _AlphaCutoff from 0.3 up to 1, and revealing drives it from 0.7 down
        // to 0.
        while(dissolveProgress <= 1.0f)
        {
            for(int i = 0; i < materialsToAnimate.Count; i++)
            {
                if(materialsToAnimate[i] != null)
                {
                    materialsToAnimate[i].SetFloat("_AlphaCutoff", (isDissolving) ? dissolveProgress : 1.0f - dissolveProgress);
                }
            }
            
            yield return null;
            dissolveProgress = (Time.time - startTime) / dissolveTime + waitTimeBeforeDissolve;
        }
    }
    
    private static IEnumerator CoroutineTranslateModels(List<UnitSingleAnimController> modelsToMove, bool isHiding, float duration)
    {
        if( (modelsToMove == null) || (modelsToMove.Count == 0))
        {
            yield break;
        }
        
        // Start positions are local, so the move is relative to each model's parent; null entries
        // keep a zero position and are skipped throughout.
        Vector3[] startPositions = new Vector3[modelsToMove.Count];
        for(int i = 0; i < modelsToMove.Count; i++)
        {
            if(modelsToMove[i] != null)
            {
                // remember the local position
                startPositions[i] = modelsToMove[i].transform.localPosition;
            }
        }
        
        Vector3 deltaPosition = (isHiding) ? kDeltaHide : -kDeltaHide;
        
        float startTime = Time.time;
        float translationProgress = 0.0f;
        while(translationProgress <= 1.0f)
        {
            for(int i = 0; i < modelsToMove.Count; i++)
            {
                if(modelsToMove[i] != null)
                {
                    modelsToMove[i].transform.localPosition = Vector3.Lerp(startPositions[i], startPositions[i] + deltaPosition, translationProgress);
                }
            }
            
            // Progress is computed after the frame yield, so the first frame shows the start
            // position.
            yield return null;
            translationProgress = (Time.time - startTime) / duration;
        }
       
        // Snaps each model exactly onto its end position, because the last interpolated frame can
        // stop short of progress 1.
        for(int i = 0; i < modelsToMove.Count; i++)
        {
            if(modelsToMove[i] != null)
            {
                modelsToMove[i].transform.localPosition = startPositions[i] + deltaPosition;
            }
        }
    }

    /// <summary>
    /// Reparents the given models with no yield, so the work is done as soon as the coroutine is
    /// started.
    /// </summary>
    protected IEnumerator CoroutineChangeParent(Transform newParent, params UnitSingleAnimController[] unitsToMove)
    {
        if( (unitsToMove == null) || (unitsToMove.Length <= 0) )
        {
            yield break;
        }

        for(int i = 0; i < unitsToMove.Length; i++)
        {
            if(unitsToMove[i] != null)
            {
                unitsToMove[i].gameObject.transform.parent = newParent;
            }
        }
    }

    private IEnumerator CoroutineBeginAttack(Vector3 target, System.Action<UnitViewBase> finishedDelegate)
    {
        // The smooth turn runs alongside the attack animation rather than before it.
        UnitsLookAtSmooth(target);

        // The flag is set before the animation call, so Attack and MoveTo refuse new work from
        // here on.
        _isAttacking = true;
        float startTime = Time.time;

        float duration = SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Attack, true);

        yield return null;
        
        // wait for the attacks to go thru, (for melee, duration date from card file, for ranged, units stay in attack state until projectile returns.
        
        if(duration > 0.0f) // melee 
        {
            yield return new WaitForSeconds(duration); 
        }
        else // ranged
        {
            // handle a deadlock
            float MAX_TIME_TO_WAIT = 4.0f;
            // Ranged: waits until OnProjectileHit clears _isAttacking after the last hit, or until
            // four seconds after the attack began.
            while(this._isAttacking && (Time.time - startTime < MAX_TIME_TO_WAIT))
            {
                yield return null;
            }
            // After a timeout with projectiles still outstanding, the handlers are unregistered
            // and the counter is reset, so a later attack starts from zero.
            if (_numPendingRangeAttacks > 0)
            {
                CleanupRangeAttack();
                _numPendingRangeAttacks = 0;
            }
        }  
        
        // Cleared on both paths before the caller is told, so the caller can issue a new MoveTo or
        // Attack right away.
        _isAttacking = false;
        finishedDelegate(this);
    }

    private void MoveAlongPath(List<AStarNode> path)
    {
        if (path == null)
        {
            DebugBehaviour.LogWarning("Invalid Path...");
            OnMoveFinished(null);
            return;
        }

        // A fresh Move component is added to the parent for each path; OnMoveFinished destroys it,
        // and MoveTo reuses it while a move is in progress.
        Move move = _unitParent.gameObject.AddComponent<Move>();
        move.MovementSpeed = RunningSpeed; 
        // Removing the handler before adding it keeps it from being subscribed twice.
        move.Finished -= OnMoveFinished;
        move.Finished += OnMoveFinished;
        move.Path   = path;
    }

    private void OnMoveFinished(Move moveComponent)
    {
        if (moveComponent != null)
        {
            moveComponent.Finished -= OnMoveFinished;
            Object.Destroy(moveComponent);
        }

        // Idle is set before the flag is cleared and the delegate is called, so a follow-up MoveTo
        // from the callback can replace it with its own run animation.
        SetUnitAnimation(UnitSingleAnimController.UnitAnimationState.Idle, true);

        _isMoving = false;

        // Cleared before the call, so a MoveTo made from inside the callback keeps its new
        // delegate.
        System.Action finished = _moveFinishedDelegate;
        _moveFinishedDelegate = null;
        finished();
    }

    private IEnumerator CoroutineLookAtSmooth(Vector3 worldPos)
    {
        // t runs 0, 1/30, ..., 29/30 across 30 frames, with one LookAt per frame.
        float numFrames = 30.0f; // user selectable number of frames for the number of spins..
        for (int i = 0; i < numFrames; i++)
        {
            LookAt(worldPos, (float)i / numFrames);
            yield return null;
        }
    }

    // Derived Classes control the visual rotation
    protected abstract void  Look(Quaternion rotation, float t);

    // visual alignment for combat 
    protected abstract Vector3 GetClosestOutVectorForCombat(Vector3 angleOfAttack);

    // implemented by derived class, set the materials to use for outlining / or to default
    protected abstract void ImplSetOutlineVisible(Material[] newMats);

    /// <summary>
    /// Started and waited on by CoroutineCombatAlignUnit with a fixed 0.5 second duration.
    /// </summary>
    protected abstract IEnumerator CoroutineAnimateCombatAlignment(Vector3 closestOutVector, Vector3 angleOfAttack, float animationDuration);
    protected abstract IEnumerator CoroutineApplyDamage(int damage, bool animate, System.Action finishedDelegate);
    
    /// <summary>
    /// Started by SetUnitAnimation only when this object is active in the hierarchy.
    /// </summary>
    protected abstract IEnumerator CoroutineSetUnitAnimation(UnitSingleAnimController.UnitAnimationState newAnim, bool syncAnimation);
    public    abstract IEnumerator CoroutineHeal(int amountToHeal, bool animate);
    /// <summary>
    /// UnitViewSingle implements this by passing its dead model to the protected list overload
    /// above.
    /// </summary>
    public    abstract IEnumerator CoroutineHideDeadUnits();
    public    abstract IEnumerator CoroutineOrganizeFormation();

    public    abstract List<UnitSingleAnimController> GetActiveModels();
    public    abstract void InitializeUnitColors();

    /// <summary>
    /// UnitViewSingle implements these two with RegisterRangeAttack and UnregisterRangeAttack on
    /// its model's object.
    /// </summary>
    protected abstract void  InitializeRangeAttack(Vector3 targetPoint);
    protected abstract void  CleanupRangeAttack();
    
    /// <summary>
    /// Null objects, inactive objects and objects without ProjectileOrigin components register
    /// nothing and leave the pending count unchanged.
    /// </summary>
    protected void RegisterRangeAttack(GameObject unitObj, Vector3 targetWorldPos)
    {
        if (unitObj == null)
        {
            return;
        }
        if (!unitObj.activeSelf) 
        {
            return;
        }

        ProjectileOrigin[] unitProjOrigin = unitObj.GetComponents<ProjectileOrigin>(); 
        
        if (unitProjOrigin == null || unitProjOrigin.Length == 0)
        {
            return;
        }
        
        // Each origin is aimed at the target, subscribed to this view and counted, so the pending
        // count rises by the number of origins registered.
        for (int i = 0; i < unitProjOrigin.Length; ++i)
        {
            if (unitProjOrigin[i] != null)
            {
                unitProjOrigin[i].Initialize(targetWorldPos);
                unitProjOrigin[i].ProjectileHit += this.OnProjectileHit;
                ++_numPendingRangeAttacks;
            }
        }
    }

    /// <summary>
    /// Unsubscribes every ProjectileOrigin on the object; unlike registration, it does not skip
    /// inactive objects and does not change the pending count.
    /// </summary>
    protected void UnregisterRangeAttack(GameObject unitObj)
    {
        if (unitObj == null)
        {
            return;
        }
        
        ProjectileOrigin[] unitProjOrigin = unitObj.GetComponents<ProjectileOrigin>();
        if (unitProjOrigin == null || unitProjOrigin.Length == 0)
        {
            return;
        }
        
        for (int i = 0; i < unitProjOrigin.Length; ++i)
        {
            if (unitProjOrigin[i] != null)
            {
                unitProjOrigin[i].ProjectileHit -= this.OnProjectileHit;
            }
        }
    }
    
    private void OnProjectileHit(Projectile hitProjectile)
    {
        // When the last outstanding projectile lands, the handlers are removed and _isAttacking is
        // cleared, which ends the wait loop in CoroutineBeginAttack. Example: two registered
        // origins give a count of 2; the first hit leaves 1, and the second triggers cleanup.
        --_numPendingRangeAttacks;
        if (_numPendingRangeAttacks <= 0)
        {
            CleanupRangeAttack();
            _isAttacking = false;
        }
    }

    protected static IEnumerator CoroutinePlayAnimation(UnitSingleAnimController unit, UnitSingleAnimController.UnitAnimationState anim, float delay)
    {
        if(unit == null)
        {
            yield break;
        }

        if(delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }

        unit.PlayAnimation(anim);
    }

    protected static bool IsModelActive(UnitSingleAnimController model)
    {
        // A model counts as active only if it exists, is active in the hierarchy and is not in the
        // Death state.
        return (model != null && model.gameObject.activeInHierarchy && (model.CurrentState != UnitSingleAnimController.UnitAnimationState.Death));
    }
}
