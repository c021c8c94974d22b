/*
 * A unit info panel that slides in with two position tweens: the lower area plays first, and the
 * info area starts only once that tween stops. Hiding reverses them in the opposite order, then
 * the base Hide deactivates the object. A null unit hides the panel at once.
 */
using UnityEngine;
using System.Collections;

public class GameUIUnitInfoSelection : GameUIUnitInfoBase {
    #region data
    public TweenPosition TweenLowerArea;
    public TweenPosition TweenInfoArea;
    
    #endregion

    #region Public Methods
    public override void ShowUnit(UnitController unitToShow){
        if(unitToShow == null){
            _isVisible = false;
            gameObject.SetActive(false);
            return;
        }
        StopAllCoroutines();
        base.ShowUnit(unitToShow);
        // Visible is false on first show or after Hide, so the slide-in runs then but not when
        // switching units while the panel is open.
        if(!Visible && gameObject.activeInHierarchy){
            StartCoroutine(CoroutineShow());
        }
    }

    public override void Hide()
    {
        AudioController.Play(SoundHookID.UI_PaperSlideOut);
        _isVisible = false;
        if(gameObject.activeInHierarchy){
            StopAllCoroutines();
            StartCoroutine(CoroutineWaitForTweenAndDisable());
        }
    }

    #endregion
        
    #region Private Coroutines
    private IEnumerator CoroutineShow(){
        AudioController.Play(SoundHookID.UI_Tap_UnitDetail);
        _isVisible = true;
        FENVIBEXTools.ResetPlayForward(TweenLowerArea);
        // Pins the info area at its start pose so it stays hidden until the lower tween disables
        // itself.
        TweenInfoArea.tweenFactor = 0f;
        TweenInfoArea.Sample(0f, false);

        while(TweenLowerArea.enabled){
            yield return null;
        }
        TweenInfoArea.PlayForward();
    }

    private IEnumerator CoroutineWaitForTweenAndDisable(){
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenInfoArea));
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenLowerArea));

        yield return null;
        base.Hide();
    }

    #endregion

}
