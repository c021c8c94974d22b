/*
 * Drives the on-screen view of one combat die pip, made of a ring sprite, a face icon, a glow and
 * attached particle effects. A results panel first loads a CombatDie model and the attacking unit,
 * then moves the view between the Hidden, Normal, Glow and Used states. Each state combines
 * visibility, glow and tint changes, applied either at once or through tweens and coroutines.
 * Revealing a result picks the face sprite from the die result and the unit type, grows the icon
 * in two steps, and spawns one-shot and continuous effects for dice that carry them. Continuous
 * effects are kept in a list so HasPipEffect can report them and DestroyPipEffects or ResetView
 * can clear them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameUICombatDie : MonoBehaviour
{
    /// <summary>
    /// Seconds for the ring flip and scale. Awake applies it to both tweens, and
    /// CoroutineShrinkRing puts tweenVisible back to it after its short 0.1 s pop.
    /// </summary>
    public const float kFlipAnimationDuration = 0.4f;
    /// <summary>
    /// Seconds for each of the two icon grow steps in CoroutineShowIcon, so an animated reveal
    /// takes 0.2 + 0.2 = 0.4 s.
    /// </summary>
    public const float kIconGrowDuration = 0.2f;
    /// <summary>
    /// Hidden is value 0, so a view whose state was never set reads as Hidden.
    /// </summary>
    public enum DieViewState
    {
        Hidden = 0,
        Normal,
        Glow,
        Used,
    }
    public TweenScale tweenVisible;
    public TweenRotation tweenRotate;
    public UISprite spriteFace;
    public UISprite spriteRing;
    public TweenAlpha tweenGlow;
    public TweenColor tweenColorIcon;
    public TweenColor tweenColorBG;


    private DieViewState _curState;
    private CombatDie _model;
    /// <summary>
    /// The UnitData of this unit supplies the unit type that CoroutineAnimateUpdatedResult uses to
    /// choose the face icon, so it must be non-null before a reveal.
    /// </summary>
    public UnitController _sourceUnit;
    //used for view color
    private Color _colorDark = Color.gray;
    private Color _colorNormal = Color.white;
    //used for view visibility and icon
    private Vector3 _v3Hidden = new Vector3(0.01f, 0.01f, 0.01f);
    private Vector3 _v3Visible = new Vector3(1f, 1f, 1f);
    /// <summary>
    /// A -90 degree turn about Y puts the flat ring edge-on, so the flip and the scale tween
    /// together make the pip appear to turn in or out.
    /// </summary>
    private Vector3 _v3RotationHidden = new Vector3(0f, -90f, 0f);
    public DieViewState State
    {
        get { return _curState; }
    }
    public CombatDie Model
    {
        get { return _model; }
    }
    public UnitController SourceUnit
    {
        get { return _sourceUnit; }
    }
    /// <summary>
    /// Uses activeInHierarchy, so this is false whenever the die object itself is inactive, even if
    /// the face object's own flag is on.
    /// </summary>
    public bool IconVisible
    {
        get { return spriteFace.gameObject.activeInHierarchy; }
    }
    /// <summary>
    /// Only continuous effects added by StartContinousEffectOnPip count here, and one-shot effects
    /// do not. The list is cleared by DestroyPipEffects.
    /// </summary>
    public bool HasPipEffect
    {
        get { return _continousEffects != null && _continousEffects.Count > 0; }
    }
    private List<EffectPip> _continousEffects = new List<EffectPip>();
    #region Unity Overrides
    void Awake()
    {
        tweenRotate.duration = kFlipAnimationDuration;
        tweenVisible.duration = kFlipAnimationDuration;
    }
    #endregion
    public void LoadModel(CombatDie die, UnitController sourceUnit)
    {
        _model = die;
        _sourceUnit = sourceUnit;
    }
    public void ReloadModelWithAnimation()
    {
        StartCoroutine(CoroutineAnimateUpdatedResult());
    }
    /// <summary>
    /// Hidden leaves the tint unchanged, and Used changes neither visibility nor glow. Glow does
    /// not restore the colour, so a die that goes from Used to Glow stays dark until it returns to
    /// Normal.
    /// </summary>
    public void SetState(DieViewState newState, bool animate)
    {
        switch (newState)
        {
            case DieViewState.Normal:
                SetColor(_colorNormal, animate);
                SetGlowVisible(false, animate);
                SetVisible(true, animate);
                break;
            case DieViewState.Hidden:
                SetGlowVisible(false, animate);
                SetVisible(false, animate);
                break;
            case DieViewState.Glow:
                SetVisible(true, animate);
                SetGlowVisible(true, animate);
                break;
            case DieViewState.Used:
                SetGlowVisible(false, animate);
                SetColor(_colorDark, animate);
                break;
            default: break;
        }
        // The new state is recorded at once, while any tweens are still running, so State reports
        // the target state rather than what is on screen.
        _curState = newState;
    }
    /// <summary>
    /// With animate set, the method acts only when the active flag has to change. Calling it to
    /// show an already active die does nothing and leaves its current scale alone. Without animate,
    /// it snaps rotation and scale to their end values and then sets the active flag.
    /// </summary>
    public void SetVisible(bool isVisible, bool animate)
    {
        if (animate)
        {
            if (isVisible && !gameObject.activeInHierarchy)
            {
                // The object is activated before StartCoroutine because Unity cannot start a
                // coroutine on an inactive GameObject.
                gameObject.SetActive(true);
                StartCoroutine(CoroutineGrowRing());
            }
            else if (!isVisible && gameObject.activeInHierarchy)
            {
                // The object stays active here, and CoroutineShrinkRing deactivates it only after
                // the shrink animation ends.
                StartCoroutine(CoroutineShrinkRing());
            }
        }
        else
        {
            tweenRotate.transform.localRotation = isVisible ? Quaternion.identity : Quaternion.Euler(_v3RotationHidden);
            tweenVisible.transform.localScale = isVisible ? _v3Visible : _v3Hidden;
            gameObject.SetActive(isVisible);
        }
    }
    /// <summary>
    /// The glow object's active flag decides whether it shows, and the tween's enabled flag follows
    /// animate, so a non-animated glow appears without pulsing. The call does nothing if there is
    /// no glow tween.
    /// </summary>
    public void SetGlowVisible(bool isVisible, bool animate)
    {
        if (tweenGlow == null) return;
        tweenGlow.gameObject.SetActive(isVisible);
        tweenGlow.enabled = animate;
    }
    /// <summary>
    /// The background and the icon both tween to newColor, and both use the background tween's
    /// duration. TweenColor.Begin returns the tween it drives, and that result is stored back in
    /// each field. If either tween is missing, neither colour changes.
    /// </summary>
    public void SetColor(Color newColor, bool animate)
    {
        if (tweenColorBG == null || tweenColorIcon == null)
        {
            return;
        }
        tweenColorBG = TweenColor.Begin(tweenColorBG.gameObject, tweenColorBG.duration, newColor);
        tweenColorIcon = TweenColor.Begin(tweenColorIcon.gameObject, tweenColorBG.duration, newColor);

    }
    /// <summary>
    /// A null or empty name hides the face. DieResult.Invalid maps to an empty name, which gives a
    /// blank pip.
    /// </summary>
    public void LoadIconForSymbol(DieResult newResult, UnitData.UnitType unitTypeID)
    {
        string spriteName = GetDieFaceSpriteName(newResult, unitTypeID);
        if (string.IsNullOrEmpty(spriteName))
        {
            spriteFace.gameObject.SetActive(false);
        }
        else
        {
            //hookup the sprite
            spriteFace.gameObject.SetActive(true);
            spriteFace.spriteName = spriteName;
        }
    }
    /// <summary>
    /// Uthuk and Bandit share one ring sprite. Any other faction keeps whatever ring sprite was set
    /// before.
    /// </summary>
    public void SetRingForFaction(Faction faction)
    {
        switch (faction)
        {
            case Faction.Daqan:
                {
                    spriteRing.spriteName = "Die_BG_Daqan";
                    break;
                }
            case Faction.Uthuk:
            case Faction.Bandit:
                {
                    spriteRing.spriteName = "Die_BG_Uthuk";
                    break;
                }
            default:
                break;
        }
    }
    /// <summary>
    /// Hit depends on the unit type and Heroic is looked up per unit. Invalid gives an empty
    /// string, while an unknown value logs a warning and gives null, and LoadIconForSymbol hides
    /// the face for both.
    /// </summary>
    public static string GetDieFaceSpriteName(DieResult die, UnitData.UnitType unitTypeID)
    {
        switch (die)
        {
            case DieResult.Hit:
                if (ShowsBullseyeForHit(unitTypeID))
                {
                    return "icon_Bullseye";
                }
                return "icon_OneSword";

            case DieResult.Heroic:
                return GetDieFaceForHeroic(unitTypeID);

            case DieResult.Morale:
                return "icon_Flag";

            case DieResult.Lore:
                return "icon_Diamonds";

            case DieResult.Miss:
                return "icon_Miss";

            case DieResult.Invalid:
                return string.Empty;

            default:
                DebugBehaviour.LogWarning("Unknown DieFace enum given: " + die);
                return null;
        }
    }
    /// <summary>
    /// Lists the unit types whose Hit result shows the bullseye icon instead of the single sword.
    /// </summary>
    private static bool ShowsBullseyeForHit(UnitData.UnitType unitTypeID)
    {
        //any units using the HitShowsSuccess power need to be added here
        switch (unitTypeID)
        {
            case UnitData.UnitType.Bandit_Crossbowman:
            case UnitData.UnitType.Bandit_King:
            case UnitData.UnitType.Daqan_YeomanArcher:
            case UnitData.UnitType.Daqan_GreyhavenBattlemage:
            case UnitData.UnitType.Uthuk_ViperLegion:
            case UnitData.UnitType.Uthuk_BloodSister:
                return true;
            default:
                return false;
        }
    }
    //alter this method to edit the heroic icon for units as they are used
    public static string GetDieFaceForHeroic(UnitData.UnitType unitType)
    {
        // For example, a Uthuk_ViperLegion heroic shows icon_VipersBite, and any unit type not
        // listed falls back to icon_Crown.
        switch (unitType)
        {
            case UnitData.UnitType.Daqan_CitadelGuard:
                return "icon_SuperiorTactics";
            case UnitData.UnitType.Daqan_RuneGolem:
                return "icon_StunningBlow";
            case UnitData.UnitType.Uthuk_Fleshripper:
                return "icon_Bloodthirst";
            case UnitData.UnitType.Uthuk_BloodHarvester:
                return "icon_Frenzy";
            case UnitData.UnitType.Uthuk_ChaosLord:
                return "icon_Terrify";
            case UnitData.UnitType.Uthuk_ViperLegion:
                return "icon_VipersBite";
            case UnitData.UnitType.Bandit_Swordsman:
                return "icon_PoisonBlade";
            case UnitData.UnitType.Uthuk_BloodSister:
                return "icon_Stinger";
            case UnitData.UnitType.Uthuk_Ravos:
                return "icon_Sweep";
            case UnitData.UnitType.Uthuk_Grotesque:
                return "icon_Lacerate";
            case UnitData.UnitType.Uthuk_DoomBringer:
                return "icon_Devour";
            default:
                return "icon_Crown";
        }
    }
    /// <summary>
    /// The effect is parented to this die but not tracked, so it does not affect HasPipEffect.
    /// DestroyPipEffects still removes it, because that method searches all children. An Invalid
    /// type does nothing.
    /// </summary>
    public void SpawnOneshotEffectOnPip(EffectType fxType)
    {
        if (fxType == EffectType.Invalid) return;

        GameObject effectPrefab = EffectFactory.GetEffectPrefab(fxType);

        // Instantiate and parent the effect
        GameObject vfx = NGUITools.AddChild(base.gameObject, effectPrefab);
        EffectPip effect = vfx.GetComponent<EffectPip>();

        // adjust the layering so that we go right above the sprite we want
        SetLayerForEffect(effect);
    }

    public void StartContinousEffectOnPip(EffectType fxType)
    {
        if (fxType == EffectType.Invalid) return;

        GameObject effectPrefab = EffectFactory.GetEffectPrefab(fxType);

        // Instantiate and parent the effect
        GameObject vfx = NGUITools.AddChild(base.gameObject, effectPrefab);
        // The prefab is expected to carry an EffectPip, since SetLayerForEffect reads its Layer at
        // once.
        EffectPip effect = vfx.GetComponent<EffectPip>();

        // adjust the layering so that we go right above the sprite we want
        SetLayerForEffect(effect);

        // cache the continuous effects so that we can get rid of them later
        _continousEffects.Add(effect);
    }
    /// <summary>
    /// Passing true to GetComponentsInChildren also finds effects that CoroutineShrinkRing
    /// deactivated, and one-shot effects are destroyed too. Unity's Destroy runs at the end of the
    /// frame, so the objects remain until then while the list is cleared at once.
    /// </summary>
    public void DestroyPipEffects()
    {
        EffectPip[] existingEffects = this.GetComponentsInChildren<EffectPip>(true);
        foreach (EffectPip effect in existingEffects)
        {
            Destroy(effect.gameObject);
        }
        _continousEffects.Clear();
    }
    /// <summary>
    /// Adds a RenderQueueModifier so the effect draws just behind the ring (Behind) or just in
    /// front of the face (Front). Any other layer value gets the modifier with no target or order
    /// set.
    /// </summary>
    private void SetLayerForEffect(EffectPip newEffect)
    {
        // adjust the layering
        RenderQueueModifier layerMod = newEffect.gameObject.AddComponent<RenderQueueModifier>();
        switch (newEffect.Layer)
        {
            case EffectPip.PipEffectLayer.Behind:
            {
                layerMod.Target = this.spriteRing;
                layerMod.Order = RenderQueueModifier.RenderQueueOrder.BACK;
                break;
            }
            case EffectPip.PipEffectLayer.Front:
            {
                layerMod.Target = this.spriteFace;
                layerMod.Order = RenderQueueModifier.RenderQueueOrder.FRONT;
                break;
            }
        }
    }
    /// <summary>
    /// Snaps the view back to a blank Hidden state without running any tweens. The scale is set to
    /// zero rather than _v3Hidden, and the die object's own active flag and its rotation are left
    /// as they were.
    /// </summary>
    public void ResetView()
    {
        _curState = DieViewState.Hidden;
        // reset the state to the "hidden" state
        spriteFace.gameObject.SetActive(false);
        if (tweenColorIcon != null)
        {
            tweenColorIcon.value = _colorNormal;
        }
        if (tweenColorBG != null)
        {
            tweenColorBG.value = _colorNormal;
        }
        if (tweenGlow != null)
        {
            tweenGlow.enabled = false;
        }
        tweenVisible.transform.localScale = Vector3.zero;
        DestroyPipEffects();
    }
    /// <summary>
    /// Reads the model's result and the source unit's type, so LoadModel must have been given a
    /// non-null die and unit. If the face was hidden before this load, its parent is scaled to zero
    /// so the grow starts from nothing. Otherwise the grow starts from the current scale.
    /// </summary>
    private IEnumerator CoroutineAnimateUpdatedResult()
    {
        // set the icon that we're revealing
        LoadIconForSymbol(_model.Result, _sourceUnit.UnitData.UnitID);
        if (!spriteFace.gameObject.activeInHierarchy)
        {
            spriteFace.transform.parent.localScale = Vector3.zero;
        }
        yield return StartCoroutine(CoroutineShowIcon(true));
    }
    /// <summary>
    /// Hides the face, pops the ring out to 1.3x over 0.1 s, and hides the continuous effects. It
    /// then shrinks and turns the ring edge-on over 0.4 s and deactivates the object, for 0.5 s in
    /// all.
    /// </summary>
    private IEnumerator CoroutineShrinkRing()
    {
        spriteFace.gameObject.SetActive(false);

        //move outwards
        tweenVisible.duration = 0.1f;
        FENVIBEXTools.StartTween(tweenVisible, _v3Visible, _v3Visible * 1.3f);

        yield return new WaitForSeconds(0.1f);

        // The effects are deactivated but stay in the list, so HasPipEffect stays true until
        // DestroyPipEffects runs.
        foreach (EffectPip continousEffect in _continousEffects)
        {
            continousEffect.gameObject.SetActive(false);
        }
        // animate
        tweenVisible.duration = kFlipAnimationDuration;
        FENVIBEXTools.StartTween(tweenVisible, tweenVisible.value, _v3Hidden);
        FENVIBEXTools.StartTween(tweenRotate, Vector3.zero, _v3RotationHidden);
        yield return new WaitForSeconds(kFlipAnimationDuration);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The rotation and scale tweens run together. The coroutine waits only for the rotation
    /// tween's duration, which Awake set to match the scale tween.
    /// </summary>
    private IEnumerator CoroutineGrowRing()
    {
        // animate
        FENVIBEXTools.StartTween(tweenRotate, _v3RotationHidden, Vector3.zero);
        FENVIBEXTools.StartTween(tweenVisible, _v3Hidden, _v3Visible);
        yield return new WaitForSeconds(tweenRotate.duration);
    }

    /// <summary>
    /// A CombatDieWithEffects first spawns its reveal effect and its continuous effect, and either
    /// one is skipped if its type is Invalid. With a goal scale of 0.3, the animated path
    /// overshoots to 0.3 × 1.5 = 0.45 over 0.2 s, then settles at 0.3 over another 0.2 s. The
    /// non-animated path sets 0.3 at once.
    /// </summary>
    private IEnumerator CoroutineShowIcon(bool animate)
    {
        CombatDieWithEffects special = _model as CombatDieWithEffects;
        if (special != null)
        {
            SpawnOneshotEffectOnPip(special.EffectPipReveal);
            StartContinousEffectOnPip(special.EffectPipContinuous);
        }
        float iconGrowScale = .3f;
        Vector3 goalScale = new Vector3(iconGrowScale, iconGrowScale, iconGrowScale);
        Transform scaleTransform = spriteFace.transform.parent;
        spriteFace.gameObject.SetActive(true);
        if (animate)
        {
            TweenScale.Begin(scaleTransform.gameObject, kIconGrowDuration, goalScale * 1.5f);
            yield return new WaitForSeconds(kIconGrowDuration);
            TweenScale.Begin(scaleTransform.gameObject, kIconGrowDuration, goalScale);
            yield return new WaitForSeconds(kIconGrowDuration);
        }
        else
        {
            scaleTransform.localScale = goalScale;
        }
    }
}
