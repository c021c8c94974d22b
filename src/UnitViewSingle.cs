/*
 * Presents a unit made of one animated model, SingleModel, and fills in the base view's hooks for
 * it. Turning is applied to this view's own transform, while animations, outlines, colours and
 * projectile origins all come from SingleModel. A hit plays a hurt or death reaction with sound,
 * camera shake and effects, then reports back through the caller's delegate. Death leaves the
 * model in the Death state, which CoroutineHideDeadUnits checks before sinking it. Healing and
 * formation do nothing for a single model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitViewSingle : UnitViewBase
{
    public UnitSingleAnimController SingleModel;

    /// <summary>
    /// Destroying the view also destroys the model's object, wherever it is parented.
    /// </summary>
    private void OnDestroy()
    {
        if(SingleModel != null)
        {
            Destroy(SingleModel.gameObject);
        }
    }

    public override IEnumerator CoroutineHideDeadUnits()
    {
        // Only a model that is active and already in the Death state is sunk; otherwise the
        // coroutine ends without doing anything.
        if(SingleModel != null && SingleModel.gameObject.activeInHierarchy && SingleModel.CurrentState == UnitSingleAnimController.UnitAnimationState.Death)
        {
            List<UnitSingleAnimController> deadUnit = new List<UnitSingleAnimController>();
            deadUnit.Add(this.SingleModel);
            yield return StartCoroutine(CoroutineHideDeadUnits(deadUnit));
        }
    }

    public override void InitializeUnitColors()
    {
        // Colours are skipped until the shared material set exists and reports itself initialized;
        // this runs from the base Start, after Awake has set _unitParent.
        if(UnitManager.UnitMats == null || !UnitManager.UnitMats.IsInitialized)
        {
            return;
        }

        if(SingleModel != null && UnitManager.UnitMats != null)
        {
            SingleModel.InitializeColors(UnitManager.UnitMats.GetSharedMaterialsForUnitTypeAndPlayer(_unitParent.UnitData.UnitID, _unitParent.UnitData.PlayerID, UnitMaterials.MaterialType.Normal));
        } 
    }

    protected override IEnumerator CoroutineAnimateCombatAlignment(Vector3 closestOutVector, Vector3 angleOfAttack, float animationDuration)
    {
        if(SingleModel == null)
        {
            yield break;
        }

        angleOfAttack.Normalize();
        float startTime = Time.time;
        Quaternion unitLookRotation = Quaternion.LookRotation(angleOfAttack);
        // Angle in degrees between the current facing and the target facing.
        float angleBetween = Mathf.Abs(Quaternion.Angle(this.transform.rotation, unitLookRotation));

        bool useWalkAnimation = (angleBetween > kUseWalkRotationAngleLimit);

        float percentComplete = 0.0f;

        if(useWalkAnimation)
        {
            SingleModel.PlayAnimation(UnitSingleAnimController.UnitAnimationState.Walk);
        }

        // Degrees per second chosen so the whole turn fits the duration. Example: a 90 degree turn
        // over 0.5 seconds gives 180 degrees per second, about 3 degrees per frame at 60 frames
        // per second.
        float speed = angleBetween / animationDuration;
        while(percentComplete <= 1.0f)
        {
            // Progress is measured before rotating, so the loop runs one frame past the duration;
            // RotateTowards never overshoots the target rotation.
            percentComplete = (Time.time - startTime) / animationDuration;

            this.transform.rotation = Quaternion.RotateTowards(this.transform.rotation, unitLookRotation, speed * Time.deltaTime);

            yield return null;
        }

        if(useWalkAnimation)
        {
            SingleModel.PlayAnimation(UnitSingleAnimController.UnitAnimationState.Idle);
        }
    }

    protected override Vector3 GetClosestOutVectorForCombat(Vector3 angleOfAttack)
    {
        // Returns the current forward direction whatever the attack angle is.
        return this.transform.forward;
    }

    protected override void InitializeRangeAttack(Vector3 targetPoint)
    {
        RegisterRangeAttack(SingleModel.gameObject, targetPoint);
    }

    protected override void CleanupRangeAttack()
    {
        UnregisterRangeAttack(SingleModel.gameObject);
    }

    protected override void Look(Quaternion rotation, float t)
    {
        // Slerp from the current rotation, so repeated calls with small t approach the target
        // gradually.
        this.transform.rotation = Quaternion.Slerp(this.transform.rotation, rotation, t);
    }

    public override IEnumerator CoroutineHeal(int amountToHeal, bool animate)
    {
        yield break;
    }

    public override void SetModelVisibility(bool isVisible)
    {
        if(SingleModel != null && SingleModel.MovingGameObject != null)
        {
            SingleModel.MovingGameObject.SetActive(isVisible);
        }
    }

    /// <summary>
    /// Only negative damage is acted on; with animate false, the delegate is called in the same
    /// step without any reaction.
    /// </summary>
    protected override IEnumerator CoroutineApplyDamage(int damage, bool animate, System.Action finishedDelegate)
    {
        int damageCounter   = damage;

        // Healing is handled when the Stats Notifications are displayed

        if(damageCounter < 0)
        {
            if(animate)
            {
                float deathAnimDuration = _unitParent.UnitData.DeathAnimationDuration;

                // Zero or fewer hit points plays the death reaction; otherwise the hurt reaction
                // plays.
                if(_unitParent.UnitData.CurrentHP <= 0)
                {
                    if(SingleModel != null)
                    {
                        // The model is reparented under this view before its death animation
                        // starts.
                        yield return StartCoroutine(CoroutineChangeParent(this.transform, SingleModel));
                    }

                    //remember in the sound glue, the camera is relative to the "UnitController"
                    if(_unitParent.UnitSounds != null)
                    {
                        AudioController.Play(_unitParent.UnitSounds.HookDeath);
                    }

                    StartCoroutine(CoroutinePlayAnimation(SingleModel, UnitSingleAnimController.UnitAnimationState.Death, 0.0f));
                    CameraController.Instance.ShakeCamera(0.1f, 0.2f);

                    if(SingleModel != null)
                    {
                        UnitSingleEffectsSpawn particleSpawner = SingleModel.GetComponent<UnitSingleEffectsSpawn>();
                        if(particleSpawner != null)
                        {
                            particleSpawner.SpawnDeathParticles();
                        }
                    }

                    // This unit type splits the same total wait around a second, stronger camera
                    // shake. Example: a 2 second death animation waits 1.7 seconds, shakes, then
                    // waits 1.3 seconds, 3 seconds in all, the same as other units.
                    if(_unitParent.UnitData.UnitID == UnitData.UnitType.Uthuk_ChaosLord)
                    {
                        yield return new WaitForSeconds(deathAnimDuration * 0.85f);
                        CameraController.Instance.ShakeCamera(0.15f, 0.2f);
                        yield return new WaitForSeconds(deathAnimDuration * 0.15f + 1.0f);
                    }
                    else
                    {
                        yield return new WaitForSeconds(deathAnimDuration + 1.0f);
                    }
                }
                else
                {
                    if (_unitParent.UnitSounds != null)
                    {
                        AudioController.Play(_unitParent.UnitSounds.HookTakeDamage);
                    }

                    // The hurt animation is started without waiting for it to finish.
                    StartCoroutine(CoroutinePlayAnimation(SingleModel, UnitSingleAnimController.UnitAnimationState.Damage, 0.0f));
                }

                // Either reaction is followed by one end-of-frame wait before the delegate is
                // called.
                yield return new WaitForEndOfFrame();
            }

            finishedDelegate();
        }
    }

    protected override IEnumerator CoroutineSetUnitAnimation(UnitSingleAnimController.UnitAnimationState newAnim, bool syncAnimation)
    {
        if(SingleModel == null)
        {
            yield break;
        }

        // syncAnimation is not used by this view.
        SingleModel.PlayAnimation(newAnim);
    }

    public override IEnumerator CoroutineOrganizeFormation()
    {
        yield break;
    }

    public override List<UnitSingleAnimController> GetActiveModels()
    {
        List<UnitSingleAnimController> activeModels = new List<UnitSingleAnimController>();
        // The list always holds exactly one entry, the model, whether or not it is null, hidden or
        // dead.
        activeModels.Add(SingleModel);
        return activeModels;
    }

    protected override void ImplSetOutlineVisible(Material[] newMats)
    {
        // Applies the chosen materials to both the idle and moving objects of the single model.
        UpdateUnitRenderersWithMats(SingleModel, newMats);
    }
}
