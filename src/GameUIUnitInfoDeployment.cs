/*
 * A unit info panel that fades with an alpha tween and plays a slide sound only when visibility
 * actually changes. Hiding waits for the reversed tween before the base Hide returns buttons and
 * deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class GameUIUnitInfoDeployment : GameUIUnitInfoBase {
    #region data
    public TweenAlpha TweenVisible;    
    #endregion
        
    #region Public Methods
    public override void ShowUnit(UnitController unitToShow){
        if(!_isVisible){
            AudioController.Play(SoundHookID.UI_PaperSlide);
        }
        // Cancels a pending hide coroutine, which would otherwise deactivate the panel after this
        // show.
        StopAllCoroutines();
        base.ShowUnit(unitToShow);
        _isVisible = true;
        TweenVisible.PlayForward();
    }

    public override void Hide()
    {
        if(_isVisible){
            AudioController.Play(SoundHookID.UI_PaperSlideOut);
        }
        _isVisible = false;
        if(gameObject.activeInHierarchy){
            StartCoroutine(CoroutineWaitForTweenAndDisable());
        }
    }

    private IEnumerator CoroutineWaitForTweenAndDisable(){
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));

        yield return null;
        base.Hide();
    }
    #endregion
}
