/*
 * Slides a description window in and out, with _visible tracking whether it is shown.
 */
using UnityEngine;

public class GameUICommandCardInfo : MonoBehaviour
{
    public TweenPosition TweenVisible;
    public UILabel LblDescription;

    private bool _visible;
    public bool Visible { get { return _visible; } }
    public void AnimateHide()
    {
        TweenVisible.PlayReverse();
        _visible = false;
    }
    public void HideImmediate()
    {
        gameObject.SetActive(false);
        _visible = false;
    }
    public void ShowInfoWindow(string data)
    {
        gameObject.SetActive(true);
        LblDescription.text = data;
        // Replays the slide-in only when the window is hidden, so updating the text of an open
        // window keeps it in place.
        if (!_visible)
        {
            TweenVisible.PlayForward();
            TweenVisible.ResetToBeginning();
        }
        _visible = true;
    }
}
