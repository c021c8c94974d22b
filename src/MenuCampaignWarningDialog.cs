/*
 * Shows a warning dialog by playing a darkening alpha tween and a scale tween forward. Hides it by
 * reversing both and deactivating the object once neither tween is still enabled.
 */
using System.Collections;
using UnityEngine;


public class MenuCampaignWarningDialog : MonoBehaviour {

    public TweenAlpha TweenDarkening;
    public TweenScale TweenShow;

    /// <summary>
    /// Stops repeat Hide calls from restarting the sound and coroutine; Show clears it and stops
    /// that coroutine, so a later show wins.
    /// </summary>
    private bool _isHiding = false;

    /// <summary>
    /// Show the event on screen.
    /// </summary>
    public void Show(){
        AudioController.Play(SoundHookID.UI_MenuSlideIn);
        gameObject.SetActive(true);
        StopAllCoroutines();
        _isHiding = false;
        TweenDarkening.PlayForward();
        TweenShow.PlayForward();
    }

    /// <summary>
    /// Hide the event on screen.
    /// </summary>
    public void Hide(){
        if(_isHiding) {
            return;
        }

        AudioController.Play(SoundHookID.UI_MenuSlideOut);
		_isHiding = true;
        StartCoroutine(this.CoroutineHideMenu());
    }

    private IEnumerator CoroutineHideMenu()
    {
        TweenDarkening.PlayReverse();
        TweenShow.PlayReverse();

        while(TweenDarkening.enabled || TweenShow.enabled){
            yield return null;
        }

        this.gameObject.SetActive(false);
    }
}
