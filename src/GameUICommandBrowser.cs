/*
 * Lets the player cycle through a hand of command cards one at a time and commit one.
 * LoadCommandCards appends a forfeited force-march card as the last slot. MoveNext and MovePrev
 * wrap around the slots, update the pip sprites and raise CardSelected. Committing a normal slot
 * raises CardCommitted. Committing the last slot locks the browser and shows discard views for the
 * other cards, and OnConfirmDiscard then raises CardForfeited with the tapped one. _isLocked and
 * _discardConfirmed are reset on each load and decide what the show and hide coroutines do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameUICommandBrowser : MonoBehaviour
{
    // CONSTANTS
    private const string kSpriteActive              = "CCPipActive";
    private const string kSpriteInactive            = "CCPipInactive";

    private const string kSpriteCommitEnabled       = "CommandCommit";
    private const string kSpriteCommitPress         = "CommandCommit_pressed";
    private const string kSpriteCommitDisabled      = "CommandCommit_disabled";

    private const string kBGCommitted               = "Commands/CommandBorder";
    private const string kBGChoice                  = "Commands/CommandBorder_cut";

    // PUBLIC
    public UISprite[] SpritePips;
    public TweenPosition TweenMain;
    public UILabel LblTitle, LblDescription;
    public TweenAlpha TweenLeftArrow, TweenRightArrow, TweenCommit, TweenCommitBorderLeft, TweenCommitBorderRight;
    public UISprite ButtonCommit;
    public GameObject CommitFx;
    public UITexture TexBG;
    public GameUICommandDiscardView[] DiscardViews;
    public GameObject DiscardOverlay;

    // PRIVATE
    private CommandCardBase[] _modelCommands;
    /// <summary>
    /// Index into _modelCommands; a value of Length - 1 means the force-march slot.
    /// </summary>
    private int _curIndex;
    private GameUICommandDiscardView _selectedDiscardView;
    private bool _isLocked, _discardConfirmed;
    /// <summary>
    /// Created once by CreateForceMoveCommandIfNeeded and reused by every later load.
    /// </summary>
    private CommandCardBase _forceMarchCommand;

    public event Action<CommandCardBase> CardCommitted      = delegate {};
    public event Action<CommandCardBase> CardSelected       = delegate {};
    public event Action<CommandCardBase> CardForfeited      = delegate {};

    private void Start()
    {
        for (int i = 0; i < DiscardViews.Length; i++)
        {
            // Discard views report taps through this handler, which tracks the current choice for
            // OnConfirmDiscard.
            DiscardViews[i].Selected += OnDiscardSelected;
        }
    }

    void OnDestroy()
    {
        if (TexBG != null)
        {
            UITextureResourceWrapper.ResourceWrapperUnload(TexBG);
        }
    }

    public void LoadCommandCards(List<CommandCardBase> commands)
    {
        CreateForceMoveCommandIfNeeded();

        // Example: three commands give an array of four, with the force-march card at index 3. An
        // empty list gives a single slot holding only that card.
        int numCommands = commands.Count + 1;   // +1 for our forceMarch command
        _modelCommands = new CommandCardBase[numCommands];
        for (int i = 0; i < commands.Count + 1; i++)
        {
            if (i == commands.Count)            // if we failed to get a command, we'll need to force march
            {
                _modelCommands[i] = _forceMarchCommand;
            }
            else 
            {
                _modelCommands[i] = commands[i];
            }
        }
        _curIndex = 0;
        // The cut border marks the choosing state; CoroutineHideSecondaryFunctions swaps in the
        // committed border.
        UITextureResourceWrapper.ResourceWrapperLoad(TexBG, kBGChoice);

        LoadCommandCard(_modelCommands[_curIndex]);
        CardSelected(_modelCommands[_curIndex]);
        UpdatePipForIndex();

        _isLocked = false;
        _discardConfirmed = false;
    }
    public void SetCommandCardUsable(bool canCommit)
    {
        // The collider follows canCommit even while locked; only the effect object is held off in
        // that state.
        ButtonCommit.collider.enabled = canCommit;

        // if we're selecting, always enable it (UI flickers the button enable/usable state during transition)
        if (!_isLocked)
        {
            CommitFx.gameObject.SetActive(canCommit);
        }
        else
        {
            CommitFx.gameObject.SetActive(false);
        }

        ButtonCommit.spriteName = canCommit ? kSpriteCommitEnabled : kSpriteCommitDisabled;
    }

    public void ShowAnimated()
    {
        gameObject.SetActive(true);
        // Cancels a running hide so it cannot deactivate the object after this show starts.
        StopAllCoroutines();
        StartCoroutine(CoroutineShowAnimated());
    }

    public void HideAnimated()
    {
        // Input is cut before the activity check, so the arrows and commit are disabled even when
        // the object is already inactive and no animation runs.
        SetAllowInput(false);
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(CoroutineHideAnimated());
        }
    }

    public void OnCommitPress()
    {
        ButtonCommit.spriteName = kSpriteCommitPress;
    }

    public void OnCommitRelease()
    {
        ButtonCommit.spriteName = kSpriteCommitEnabled;
    }

    public void MoveNext()
    {
        _curIndex++;
        // Wraps to the first slot; with four slots, index 3 moves to 0.
        if (_curIndex >= _modelCommands.Length)
        {
            _curIndex = 0;
        }

        UpdatePipForIndex();
        LoadCommandCard(_modelCommands[_curIndex]);
        CardSelected(_modelCommands[_curIndex]);
    }

    public void MovePrev()
    {
        _curIndex--;
        // With four slots, index 0 moves back to 3, the force-march slot.
        if (_curIndex < 0)
        {
            _curIndex = _modelCommands.Length - 1;  // get the back item.
        }

        UpdatePipForIndex();
        LoadCommandCard(_modelCommands[_curIndex]);
        CardSelected(_modelCommands[_curIndex]);
    }

    /// <summary>
    /// _selectedDiscardView is only set once a discard view has been tapped.
    /// </summary>
    public void OnConfirmDiscard()
    {
        _discardConfirmed = true;
        // Releases the lock that ShowDiscardOptions put on the darkening before it is hidden
        // below.
        GameUIManager.Instance.DialogDarkening.IsLocked = false;
        HideDiscardOptions();
        
        CardForfeited(_selectedDiscardView.Model);
    }
    public void OnCommitCurrentCard()
    {
        ButtonCommit.collider.enabled = false;
        CommitFx.gameObject.SetActive(false);
        StartCoroutine(CoroutineHideSecondaryFunctions());
        // While locked, a later ShowAnimated does not re-enable input. Instead, on the last slot,
        // it reshows the discard options if no discard was confirmed.
        _isLocked = true;
        SetAllowInput(false);

        // if we're sending off anything other than forced forfeit (last slot), just commit
        // otherwise, show card discard options
        if (_curIndex != _modelCommands.Length - 1)
        {
            CardCommitted(_modelCommands[_curIndex]);
        }
        else
        {
            ShowDiscardOptions();
            GameUIManager.Instance.NotificationArea.TextNotification.ShowText(Localization.Get("UI_GameNotification_PickCommandDiscard"));
        }
    }

    public void LoadCommandCard(CommandCardBase toLoad)
    {
        // A forfeited card shows the CC_Forfeit name and description instead of its own type's;
        // the title is lowercased in both cases.
        if (toLoad.IsForfeited)
        {
            LblTitle.text = CommandCardBase.GetLocalizedCCName(CommandCardType.CC_Forfeit).ToLower();
            LblDescription.text = CommandCardBase.GetLocalizedCCDescription(CommandCardType.CC_Forfeit);
        }
        else
        {
            LblTitle.text = CommandCardBase.GetLocalizedCCName(toLoad.TypeID).ToLower();
            LblDescription.text = CommandCardBase.GetLocalizedCCDescription(toLoad.TypeID);
        }
    }

    public void ShowDiscardOptions()
    {
        GameUIManager.Instance.DialogDarkening.ShowDarkening();
        GameUIManager.Instance.DialogDarkening.IsLocked = true;
        // Relies on DiscardViews having at least one entry per card before the last slot.
        for (int i = 0; i < _modelCommands.Length - 1; ++i)
        {
            DiscardViews[i].LoadCardAndShow(_modelCommands[i]);   // last card is the invalid card, so we don't want it.
        }
    }
    public void HideDiscardOptions()
    {
        GameUIManager.Instance.DialogDarkening.HideDarkening();
        // Hides every discard view, including ones not loaded this round; Hide skips views that
        // are already inactive.
        for (int i = 0; i < DiscardViews.Length; ++i)
        {
            DiscardViews[i].Hide();
        }
        DiscardOverlay.gameObject.SetActive(false);
    }

    // PRIVATE METHODS
    private void UpdatePipForIndex()
    {
        // Pips are matched to slots by index, so if there are fewer pips than slots, no pip is lit
        // for the higher slots.
        for (int i = 0; i < SpritePips.Length; i++)
        {
            if (i == _curIndex)
            {
                SpritePips[i].spriteName = kSpriteActive;
            }
            else
            {
                SpritePips[i].spriteName = kSpriteInactive;
            }
        }
    }

    private void SetAllowInput(bool inputAllowed)
    {
        TweenLeftArrow.collider.enabled = inputAllowed;
        TweenRightArrow.collider.enabled = inputAllowed;
        TweenCommit.collider.enabled = inputAllowed;
    }

    private void CreateForceMoveCommandIfNeeded()
    {
        if (_forceMarchCommand == null)
        {
            _forceMarchCommand = CommandCardFactory.CreateCommandCardForType(CommandCardType.CC_002);
            // Marking it forfeited makes LoadCommandCard show the forfeit text for this slot, and
            // parenting places its object under the browser.
            _forceMarchCommand.ForfeitCard();
            _forceMarchCommand.transform.parent = transform;
        }
    }

    private void OnDiscardSelected(GameUICommandDiscardView selectedView)
    {
        // The previous choice is set back with SetDiscardEnabled(false) before the new one is
        // marked.
        if (_selectedDiscardView != null)
        {
            _selectedDiscardView.SetDiscardEnabled(false);
        }
        _selectedDiscardView = selectedView;
        _selectedDiscardView.SetDiscardEnabled(true);
        DiscardOverlay.gameObject.SetActive(true);
        // The overlay is moved onto the tapped view's position.
        DiscardOverlay.transform.position = selectedView.transform.position;
    }

    private IEnumerator CoroutineShowAnimated()
    {
        // Waits one frame after activation before playing the main tween forward.
        yield return null;
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(TweenMain));
        if (!_isLocked)
        {
            // Snaps the commit button and its borders to full, undoing the reverse that
            // CoroutineHideSecondaryFunctions played on them.
            TweenCommit.value = 1;
            TweenCommitBorderLeft.value = 1;
            TweenCommitBorderRight.value = 1;
            StartCoroutine(CoroutineShowSecondaryFunctions());
            SetAllowInput(true);
        }
        else if (!_discardConfirmed && _curIndex == _modelCommands.Length - 1)
        {
            ShowDiscardOptions();
        }
    }
    private IEnumerator CoroutineHideAnimated()
    {
        // Discard options are only up while locked on the last slot, so that is the only case that
        // needs them hidden here.
        if (_isLocked && _curIndex == _modelCommands.Length - 1)
        {
            HideDiscardOptions();
        }
        yield return StartCoroutine(CoroutineHideSecondaryFunctions());
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenMain));
        gameObject.SetActive(false);
    }
    private IEnumerator CoroutineShowSecondaryFunctions()
    {
        TweenAlpha pipAlpha = null;
        for (int i = 0; i < SpritePips.Length; i++)
        {
            pipAlpha = SpritePips[i].GetComponent<TweenAlpha>();
            if (pipAlpha == null)
            {
                // Adds the fade tween on first use, so pips need no TweenAlpha set up in advance.
                pipAlpha = SpritePips[i].gameObject.AddComponent<TweenAlpha>();
            }
            pipAlpha.from = 0;
            pipAlpha.to = 1;
            pipAlpha.duration = .25f;
            pipAlpha.PlayForward();
        }

        TweenLeftArrow.PlayForward();
        TweenRightArrow.PlayForward();
        yield return null;
    }
    private IEnumerator CoroutineHideSecondaryFunctions()
    {
        // OnCommitCurrentCard starts this coroutine, so a commit switches to the committed border
        // at once.
        UITextureResourceWrapper.ResourceWrapperLoad(TexBG, kBGCommitted);
        TweenAlpha pipAlpha = null;
        for (int i = 0; i < SpritePips.Length; i++)
        {
            pipAlpha = SpritePips[i].GetComponent<TweenAlpha>();
            if (pipAlpha == null)
            {
                pipAlpha = SpritePips[i].gameObject.AddComponent<TweenAlpha>();
            }
            // Fades from the pip's current alpha, so a pip that is still fading in does not jump
            // before it fades out.
            pipAlpha.from = pipAlpha.value;
            pipAlpha.to = 0;
            pipAlpha.duration = .25f;
            pipAlpha.PlayForward();
        }

        TweenLeftArrow.PlayReverse();
        TweenCommit.PlayReverse();
        TweenCommitBorderLeft.PlayReverse();
        TweenCommitBorderRight.PlayReverse();
        // Only the right arrow's reverse is waited on; the other tweens run alongside it.
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenRightArrow));
    }
}
