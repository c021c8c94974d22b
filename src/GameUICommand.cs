/*
 * Shows one command card button. LoadModel fills the main and alternate labels, and for a
 * forfeited card the two swap so the main label shows the forfeit name. SetCommandUIState tints
 * both backgrounds and slides in the alternate panel only for Selected. The show and hide
 * coroutines play the position tween and update IsVisible afterwards, while taps and forfeit
 * toggles are passed on as events carrying this view.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameUICommand : MonoBehaviour
{
    /// <summary>
    /// Both events start with an empty delegate, so raising them with no listeners does not hit a
    /// null reference.
    /// </summary>
    public event Action<GameUICommand> Tapped = delegate { };
    public event Action<GameUICommand> ForfeitToggle = delegate { };

    public TweenPosition TweenVisible = null;
    public UISprite SpriteMainBG = null;
    public UILabel LblName = null;

    public TweenPosition TweenAltVisible = null;
    public UISprite SpriteAltBG = null;
    public UILabel LblAlt = null;

    private bool _isVisible = false;
    private CommandCardBase _model = null;

    public enum CommandCardState
    {
        Enabled,
        Selected,
        Darkened
    }

    private void Awake()
    {
    }

    #region Properties

    public CommandCardBase Model { get { return _model; } }
    
    public bool IsVisible { get { return _isVisible; } }

    #endregion

    #region Local methods

    public void LoadModel(CommandCardBase card)
    {
        _model = card;

        // For a null card the labels keep their previous text and any running show or hide
        // coroutine keeps going.
        if (_model == null)
        {
            return;
        }

        if (card.IsForfeited) {
            LblName.text = CommandCardBase.GetLocalizedCCName(CommandCardType.CC_Forfeit);
            LblAlt.text = CommandCardBase.GetLocalizedCCName(card.TypeID);
        } else {
            LblName.text = CommandCardBase.GetLocalizedCCName(card.TypeID);
            LblAlt.text = CommandCardBase.GetLocalizedCCName(CommandCardType.CC_Forfeit);
        }

        // Stops any show or hide still in progress, so IsVisible keeps its earlier value instead
        // of being set when that tween ends.
        StopAllCoroutines();
    }

    public void SetCommandUIState(CommandCardState newHighlight)
    {
        Color colorScale = Color.white;
        if (newHighlight == CommandCardState.Darkened)
        {
            // Darkened multiplies white by gray, and Enabled and Selected both keep full white.
            colorScale *= Color.gray;
        }

        SpriteMainBG.color = colorScale;
        SpriteAltBG.color = colorScale;

        if (newHighlight == CommandCardState.Selected)
        {
            TweenAltVisible.PlayForward();
        } else {
            TweenAltVisible.PlayReverse();
        }
    }

    public IEnumerator CoroutineAnimateShow()
    {
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(TweenVisible));
        // IsVisible changes only after the tween finishes, and it is never set if the coroutine is
        // stopped first.
        _isVisible = true;
    }

    public IEnumerator CoroutineAnimateHide()
    {
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
        _isVisible = false;
    }
    #endregion

    #region Delegate Events

    public void OnClick()
    {
        Tapped(this);
    }

    public void OnForfeitToggle()
    {
        ForfeitToggle(this);
    }

    #endregion
}
