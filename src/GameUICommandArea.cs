/*
 * Shows a player's hand of command cards in a fixed set of GameUICommand views and animates them
 * in and out. LoadPlayer or LoadCommands maps cards onto views by position. The Animate methods
 * start each view's show or hide coroutine on this component, so StopAllCoroutines in LoadPlayer
 * cancels any of them still running. Taps on a view come back through HandleCardTapped and leave
 * as the CardSelected event with the view's model. SelectCommandCard then marks one card Selected
 * and darkens the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameUICommandArea : MonoBehaviour
{
    // PUBLIC
    public GameUICommandCardDialog CardDetail;
    public GameUICommandCardInfo CommandCardInfo;

    public List<GameUICommand> commandCardViews = new List<GameUICommand>();
    /// <summary>
    /// Starts with an empty delegate so raising it needs no null check when there are no
    /// subscribers.
    /// </summary>
    public event Action<CommandCardBase> CardSelected = delegate {};

    private void Start()
    {
        foreach (GameUICommand guicc in commandCardViews)
        {
            // Removing the handler before adding it keeps a view from being subscribed twice if it
            // already had this handler attached.
            guicc.Tapped -= HandleCardTapped;
            guicc.Tapped += HandleCardTapped;
        }
    }

    /// <summary>
    /// a way of trying to load up a current player's command cards to be seen for the current lane.
    /// </summary>
    /// <param name="toLoad">To load.</param>
    public void LoadPlayer(PlayerController toLoad)
    {
        LoadCommands(toLoad.GetCommandCardHand());
        foreach (GameUICommand guicc in commandCardViews)
        {
            guicc.SetCommandUIState(GameUICommand.CommandCardState.Enabled);
        }
        SetLaneCountLabels(0,0,0,0);

        // Also cancels a pending CorotuineHideAllAndSetInactive, which would otherwise deactivate
        // the area after the new hand was loaded.
        StopAllCoroutines();
    }

    public void LoadLaneQuantities(CommandCardBase toLoad)
    {
        if (toLoad == null)
        {
            SetLaneCountLabels(0, 0, 0, 0);
            return;
        }

        // Example: an unforfeited standard card with Left 2, Middle 1, Right 0 passes (2, 1, 0,
        // 0). A forfeited card of any type passes only its TotalOrders in the last slot, and any
        // other card passes all zeros.
        if (!toLoad.IsForfeited && toLoad is CommandCardStandard)
        {
            CommandCardStandard standard = toLoad as CommandCardStandard;
            SetLaneCountLabels(standard.Left, standard.Middle, standard.Right, 0);
        }
        else if (toLoad.IsForfeited)
        {
            SetLaneCountLabels(0, 0, 0, toLoad.TotalOrders);
        }
        else
        {
            SetLaneCountLabels(0, 0, 0, 0);
        }
    }

    public void ReloadCommand(CommandCardBase cardToReload)
    {
        // find the model in our list, and reload him.
        for (int i = 0; i < commandCardViews.Count; ++i)
        {
            // Matches by reference, so every view holding this exact card object is reloaded.
            if (commandCardViews[i].Model == cardToReload)
            {
                commandCardViews[i].LoadModel(cardToReload);
            }
        }
        LoadLaneQuantities(cardToReload);
    }

    public void LoadCommands(List<CommandCardBase> cardsToLoad)
    {
        for (int i = 0; i < commandCardViews.Count; i++)
        {
            // Views past the end of the hand get null. With five views and three cards, views 3
            // and 4 are emptied, and cards beyond the view count are dropped.
            if (i >= cardsToLoad.Count)
            {
                commandCardViews[i].LoadModel(null);
            }
            else
            {
                commandCardViews[i].LoadModel(cardsToLoad[i]);
            }
        }
    }

    public void AnimateShowNewCard(CommandCardBase cardToLoad)
    {
        GameUICommand guicc = null;

        for (int i = 0; i < commandCardViews.Count; ++i)
        {
            guicc = commandCardViews[i];
            // Uses the first hidden view; if every view is visible, the card is not shown at all.
            if (!guicc.IsVisible)
            {
                guicc.LoadModel(cardToLoad);
                StartCoroutine(guicc.CoroutineAnimateShow());
                break;
            }
        }
    }

    public void AnimateShowAllLoadedCards()
    {
        // before we show this base
        gameObject.SetActive(true);
        // The object is activated just above because Unity cannot start coroutines on an inactive
        // object.
        foreach (GameUICommand guicc in commandCardViews)
        {            
            if (guicc.Model != null)    // only show cards that have a model!
            {
                StartCoroutine(guicc.CoroutineAnimateShow());
            }
        }
    }

    public void AnimateHideAllCards()
    {
        foreach (GameUICommand guicc in commandCardViews)
        {
            if (guicc.IsVisible)
            {
                StartCoroutine(guicc.CoroutineAnimateHide());
            }
        }
    }

    public void AnimateHideAllAndSetInactive()
    {
        // An already inactive area is left as it is, since a coroutine cannot be started on it.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(CorotuineHideAllAndSetInactive());
        }
    }

    public void AnimateHideOtherCards(CommandCardBase cardToKeepVisible)
    {
        foreach (GameUICommand guicc in commandCardViews)
        {
            // Other cards are hidden whether or not they are visible, while the kept card is set
            // back to Enabled.
            if (guicc.Model != cardToKeepVisible)
            {
                StartCoroutine(guicc.CoroutineAnimateHide());
            }
            else
            {
                guicc.SetCommandUIState(GameUICommand.CommandCardState.Enabled);
            }
        }
    }

    public void SelectCommandCard(CommandCardBase cardSelected)
    {
        AudioController.Play(SoundHookID.Command_Tap_CardSelection);
        foreach (GameUICommand guicc in commandCardViews)
        {
            // If no view holds cardSelected, every view is darkened and the lane quantities are
            // not reloaded.
            if (guicc.Model == cardSelected)
            {
                guicc.SetCommandUIState(GameUICommand.CommandCardState.Selected);
                LoadLaneQuantities(guicc.Model);
            }
            else
            {
                guicc.SetCommandUIState(GameUICommand.CommandCardState.Darkened);
            }
        }
    }
    public void HighlightNone()
    {
        foreach (GameUICommand guicc in commandCardViews)
        {
            guicc.SetCommandUIState(GameUICommand.CommandCardState.Enabled);
        }
    }
    
    private void HandleCardTapped(GameUICommand obj)
    {
        // The model is null for a view that was loaded with an empty slot.
        CardSelected(obj.Model);
    }

    private IEnumerator CorotuineHideAllAndSetInactive()
    {
        AnimateHideAllCards();

        if (CommandCardInfo.Visible)
        {
            CommandCardInfo.AnimateHide();
        }

        // Waits a fixed second before deactivating, rather than waiting for the hide tweens to
        // report completion.
        yield return new WaitForSeconds(1.0f);
        gameObject.SetActive(false);
    }

    private void SetLaneCountLabels(int left, int mid, int right, int all)
    {
    }
}
