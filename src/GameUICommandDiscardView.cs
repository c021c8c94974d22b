/*
 * Shows one card as a discard choice with its localized name and description, and raises Selected
 * with itself when clicked.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameUICommandDiscardView : MonoBehaviour
{
    public TweenScale TweenVisible;
    public UILabel LabelTitle;
    public UILabel LabelDescription;
    public Action<GameUICommandDiscardView> Selected = delegate {};

    private CommandCardBase _model;
    public CommandCardBase Model { get { return _model; } }

    public void LoadCardAndShow(CommandCardBase toLoad)
    {
        gameObject.SetActive(true);
        // Stops a hide in progress so it cannot deactivate the view after it is shown again.
        StopAllCoroutines();
        _model = toLoad;
        LabelTitle.text = CommandCardBase.GetLocalizedCCName(toLoad.TypeID);
        LabelDescription.text = CommandCardBase.GetLocalizedCCDescription(toLoad.TypeID);
        SetDiscardEnabled(false);
        TweenVisible.PlayForward();
    }

    public void SetDiscardEnabled(bool isDisabled)
    {
        // Passing true greys both labels and hides the description; false restores white labels
        // and shows the description.
        Color foreVal = isDisabled ? Color.gray : Color.white;
        LabelTitle.color = foreVal;
        LabelDescription.color = foreVal;
        LabelDescription.gameObject.SetActive(!isDisabled);
    }

    public void Hide()
    {
        // An already hidden view is left as it is, since a coroutine cannot be started on an
        // inactive object.
        if (gameObject.activeInHierarchy)
        {
            StopAllCoroutines();
            StartCoroutine(CoroutineHideCard());
        }
    }
    public void OnClicked()
    {
        Selected(this);
    }

    private IEnumerator CoroutineHideCard()
    {
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        Selected = null;        // just in case clear out any delegates attached to this event.
    }
}
