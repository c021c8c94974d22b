/*
 * Shows a text line that plays its tweens once and calls Done when the position tween ends, so its
 * lifetime is the length of that tween.
 */
using System.Collections;
using UnityEngine;

public class GameUINotificationText : GameUINotificationBase
{
    public UILabel LblNotificationText;
    public TweenPosition TweenVisiblePos;
    public TweenAlpha TweenVisibleAlpha;
    public TweenScale TweenVisibleScale;

    public override float GetNotificationHeight()
    {
        // Label height plus the tween's travel, for example 40 + |30 - 0| = 70.
        return LblNotificationText.height + Mathf.Abs(TweenVisiblePos.to.y - TweenVisiblePos.from.y);
    }

    public void ShowText(string notification)
    {
        Show();
        LblNotificationText.text = notification;
        StopAllCoroutines();
        StartCoroutine(CoroutineShowText());
    }

    IEnumerator CoroutineShowText()
    {
        if(!gameObject.activeInHierarchy)
            yield break;
        
        LblNotificationText.UpdateAnchors();
        // Waiting one frame after updating the anchors lets the label layout update before the
        // tweens start.
        yield return null;
        
        TweenVisibleAlpha.ResetPlayForward();
        TweenVisibleScale.ResetPlayForward();
        TweenVisiblePos.ResetToBeginning();

        yield return StartCoroutine(TweenVisiblePos.CoroutinePlayForward());
        Done();
    }
}
