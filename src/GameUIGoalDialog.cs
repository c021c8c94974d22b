/*
 * Slides a text panel in and out with a position tween; hiding plays the tween backwards and
 * deactivates the object only once it finishes.
 */
using System.Collections;
using UnityEngine;

public class GameUIGoalDialog : MonoBehaviour
{
    public TweenPosition TweenVisible;
    public UILabel LblText;

    private bool _isHiding;
    /// <summary>
    /// True from Show until Hide starts, so it is already false while the slide-out is still
    /// running.
    /// </summary>
    public bool IsVisible { get { return !_isHiding; } }

    public void Show(string text)
    {
        AudioController.Play(SoundHookID.UI_MenuSlideIn);
        // Cancels a pending hide so it can't deactivate the dialog after it has been shown again.
        StopAllCoroutines();
        _isHiding = false;
        gameObject.SetActive(true);
        TweenVisible.PlayForward();
        LblText.text = text;
    }

    public void Hide()
    {
        if (_isHiding) return;

        AudioController.Play(SoundHookID.UI_MenuSlideOut);
        _isHiding = true;
        StartCoroutine(CoroutineHideDialog());
    }

    private IEnumerator CoroutineHideDialog()
    {
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
        gameObject.SetActive(false);
    }

}
