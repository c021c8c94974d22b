/*
 * Drives one player's lore HUD: a row of slot widgets that mirror the player's lore hand, a large
 * single-card dialog (LoreDialogBig), and an expanded view of mini dialogs that are used to cast
 * cards or, when the hand is over its limit, to discard one. LoadPlayer binds a PlayerController,
 * re-subscribes to the slot, mini-view, big-dialog and input events, and fills the slots by index
 * from GetLoreHand. A tap on a slot opens LoreDialogBig. A use request from either dialog goes
 * through OnUseLoreCard, which records the casting card and waits for its Done event before
 * reloading the slots two frames later. The coroutines share the _isAnimating and _isExpanded
 * flags, and most input handlers check them, so show, hide and discard sequences do not overlap.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// Represents the area where the lore ability cards are displayed and 
// interactable for a single player
public class GameUILoreArea : MonoBehaviour, IGameDialog
{
    // Scene Instances
    public UILabel LblLoreQty;
    public UITexture TexLoreWidget;
    public GameUILoreSlot[] LoreAbilitySlots;
    public GameUILoreDialog LoreDialogBig;
    public GameUILoreShield DefenseShield;
    public UISprite SpritePhaseIcon;
    public Material MatLoreGlobe;

    public GameUILoreMiniDialog[] MiniViews;
    public TweenPosition TweenExpandedHUD;
    public GameObject ParentDiscardView;
    /// <summary>
    /// Mini dialog currently marked for discard. Only OnLoreCardSelected sets it, and only while a
    /// discard is needed; OnSelectedCardConfirmed reads it.
    /// </summary>
    private GameUILoreMiniDialog _selectedMiniView;
    public TweenScale TweenMaxWarningDialog;

    // Effect Instances
    public ParticleSystem FxLorePowerUsed;
    public ParticleSystem FxLorePointGained;
    public ParticleSystem FxLorePowerGained;
    public GameObject FxLoreExpandedViewOpen;
    public GameObject FxLoreExpandedViewClose;

    // Animations
    public TweenAlpha TweenShowExpandedDarkening;
    public TweenPosition TweenHideLoreWidget;
    public GameUILoreCancelFx FxLoreCancel;
    
    // Animation state variables
    private bool _isExpanded;
    /// <summary>
    /// Copied from HasTooManyLoreCards when the expanded view opens. For that whole visit it
    /// switches mini-view selection from casting to discard mode.
    /// </summary>
    private bool _needsDiscard;
    /// <summary>
    /// Set before a show, hide or discard coroutine starts and cleared when it ends. Input handlers
    /// return early while it is true.
    /// </summary>
    private bool _isAnimating;
    
    /// <summary>
    /// Last lore count written to the label. ShowLoreQtyChange compares against it so the gain
    /// effect plays only when the count rises.
    /// </summary>
    private int _lastUpdateQty;
    /// <summary>
    /// Card whose cast is in progress. It is non-null from OnUseLoreCard until that card's Done
    /// event fires, and during that time only the casting card's own slot can be opened.
    /// </summary>
    private LoreCardBase _castingCard;
    
    private PlayerController _loadedPlayer;

    /// <summary>
    /// These events start as empty delegates, so they can be invoked without a null check.
    /// </summary>
    public Action LoreQtyTapped = () => { };
    public Action<LoreCardBase> LoreCardUsed = (LoreCardBase a) => { };
    public Action<LoreCardBase> LoreCardDiscarded = (LoreCardBase a) => { };

    public bool IsExpanded { get { return _isExpanded; } }
    /// <summary>
    /// Reports visible while the area is expanded, and also while the big card dialog is active
    /// even when the expanded view is closed.
    /// </summary>
    public bool IsVisible
    {
        get { return _isExpanded || LoreDialogBig.gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// Copy of the ForceDisabled flag pushed to every slot. While true, slot taps open nothing and
    /// OnUseLoreCard returns at once.
    /// </summary>
    private bool _lorePowerCastingDisabled;

    #region Unity

    private void Awake()
    {
        // Handlers here are bound to the scene widgets, not to a player, so they can be subscribed
        // before any player is loaded.
        RegisterEvents();
        TweenShowExpandedDarkening.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        UITextureResourceWrapper.ResourceWrapperUnload(TexLoreWidget);
        // Sets the material's color back to white, undoing the faction tint that
        // LoadLoreWidgetForFaction writes directly onto MatLoreGlobe.
        if (MatLoreGlobe != null) { MatLoreGlobe.color = Color.white; }

        UnregisterEvents();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Loads the player.
    /// </summary>
    /// <param name="player">The player.</param>
    public void LoadPlayer(PlayerController player)
    {        
        // Events are re-registered only when the player changes. The widget, slots, flags and
        // counters below are refreshed even when the same player is loaded again.
        if (player != _loadedPlayer)
        {
            UnregisterEvents();
            _loadedPlayer = player;
            RegisterEvents();
        }

        LoadLoreWidgetForFaction(player.Data.Faction, player.Data.TintColor);
        // This runs after _loadedPlayer is assigned, so the player check inside passes. Any slot
        // that was empty and now receives a card plays the gained effect.
        ReloadPlayerCards(_loadedPlayer);
        
        // Both flags are forced to false without stopping any coroutine that is still running.
        _isAnimating = false;
        _isExpanded = false;

        // The label and baseline are written directly instead of through SetLoreQty, so loading
        // plays no gain effect and runs no availability check.
        LblLoreQty.text = player.Data.LoreCount.ToString();
        _lastUpdateQty = player.Data.LoreCount;
    }

    public void SetVisible(bool visible)
    {
        TweenExpandedHUD.gameObject.SetActive(visible);
    }

    public void ShowStartupAnimation()
    {
        gameObject.SetActive(true);
        StartCoroutine(CoroutineShowInitial());
    }
    
    public void AnimateLoreVisibility(bool isVisible)
    {
        gameObject.SetActive(true);
        // The coroutine's parameter means hide, so it is negated here: isVisible false plays
        // TweenHideLoreWidget forward, and true plays it in reverse.
        StartCoroutine(CoroutineAnimateLoreArea(!isVisible));
    }
    
    // Event Handlers
    public void OnLoreQtyTapped()
    {
        if (InteractionManager.Instance.GetInputEnabled() && InteractionManager.CanInteractWith(gameObject))
        {
            LoreQtyTapped();
        }
    }   

    public void ShowExpandedView()
    {
        // Ignored before a player is loaded, while the view is already expanded, or when the area
        // cannot be interacted with. Otherwise it makes this area the manager's active dialog and
        // starts the opening sequence.
        if (_loadedPlayer == null 
            || _isExpanded
            || !InteractionManager.CanInteractWith(gameObject)) { return; }

        _isAnimating = true;
        GameUIManager.Instance.ActiveDialog = this;

        // Discard mode is decided once, here. If the hand is over its limit, the warning dialog is
        // shown first and the mini views then act as discard choices.
        _needsDiscard = _loadedPlayer.HasTooManyLoreCards;

        StartCoroutine(CoroutineShowExpandedLoreView(_loadedPlayer, _needsDiscard));
    }

    public void HideExpandedView()
    {
        if (_isAnimating || !InteractionManager.CanInteractWith(gameObject)) { return; }

        // When this area is the active dialog, this method only clears ActiveDialog and does not
        // start the hide animation itself. Otherwise HideDialog starts the hide coroutine
        // directly.
        if (GameUIManager.Instance.ActiveDialog == this)
        {
            GameUIManager.Instance.ActiveDialog = null;
        }
        else 
        {
            HideDialog();
        }
    }

    public void HideDialog()
    {
        // Starts the hide sequence when the view is expanded, or when the area can be interacted
        // with even if it is not expanded.
        if (_isExpanded || InteractionManager.CanInteractWith(gameObject))
        {
            _isAnimating = true;
            StartCoroutine(CoroutineHideExpandedLoreView());
        }
    }

    /// <summary>
    /// Refills the slots by index over several frames, as an alternative to ReloadPlayerCards.
    /// After one frame, each slot that was empty and now receives a card loads and is followed by a
    /// 0.8 s pause; every other slot loads with no delay. Example: with three slots where only slot
    /// 1 gains a card, slot 0 loads at once, then slot 1, then 0.8 s pass before slot 2 loads. The
    /// hand array must be at least as long as LoreAbilitySlots.
    /// </summary>
    public IEnumerator CoroutineReloadCards(PlayerController playerToLoad)
    {
        if (playerToLoad != _loadedPlayer)
        {
            DebugBehaviour.LogWarning("Reloading lore area for player, but player: " + playerToLoad.name + " does not match loaded player: " + _loadedPlayer.name);
            yield break;
        }

        LoreCardBase[] loreHand = _loadedPlayer.GetLoreHand();

        yield return null;
        
        for (int i = 0; i < LoreAbilitySlots.Length; ++i)
        {
            if (LoreAbilitySlots[i].Model == null && loreHand[i] != null)
            {
                LoreAbilitySlots[i].LoadLoreCard(loreHand[i]);
                // Make each new card pop in one at a time
                yield return new WaitForSeconds(0.8f);
            }
            else
            {
                LoreAbilitySlots[i].LoadLoreCard(loreHand[i]);
            }
        }
    }

    public void ShowLoreQtyChange(int newQty)
    {
        if (newQty > _lastUpdateQty)
        {            
            // The effect runs only while the object is active, because Unity cannot start a
            // coroutine on an inactive GameObject. Starting it by string name lets StopCoroutine
            // cancel a run already in progress, so rapid gains restart the effect instead of
            // stacking it.
            if (gameObject.activeInHierarchy)
            {
                StopCoroutine("CoroutineShowLorePointGainedEffect");
                StartCoroutine("CoroutineShowLorePointGainedEffect");
                AudioController.Play(SoundHookID.UI_Player_GainLore);
            }
        }
        
        // Example: going from 3 to 5 plays the effect and sound and sets the label to 5; going
        // from 5 to 4 only updates the label.
        SetLoreQty(newQty);
    }
    
    public void OnSelectedCardConfirmed()
    {
        // Confirms the mini view chosen in OnLoreCardSelected. In discard mode it starts the
        // discard coroutine and keeps _isAnimating set until that finishes; otherwise it calls
        // UseCard on the selected view.
        if (_isAnimating || _selectedMiniView == null || !InteractionManager.CanInteractWith(_selectedMiniView.gameObject)) { return; }

        if (_needsDiscard)
        {
            _isAnimating = true;
            StartCoroutine(CoroutineDiscardCard(_selectedMiniView));
        }
        else
        {
            _selectedMiniView.UseCard();
        }

        AudioController.Play(SoundHookID.UI_Advance_Button_Tap);
    }

    public void SetLorePowerCastingDisabled(bool isDisabled)
    {
        for (int i = 0; i < LoreAbilitySlots.Length; ++i)
        {
            // Every slot gets the same flag, and a copy is kept below.
            // CoroutineShowExpandedLoreView later reads each slot's flag to mark the matching mini
            // view unusable.
            LoreAbilitySlots[i].ForceDisabled = isDisabled;
        }
        _lorePowerCastingDisabled = isDisabled;
    }

    public void SetLoreQty(int newQty)
    {
        LblLoreQty.text = newQty.ToString();
        _lastUpdateQty = newQty;

        // After any count change the loaded player re-checks which lore cards are available. This
        // step is skipped when no player is loaded.
        if (_loadedPlayer != null) { _loadedPlayer.CheckLoreCardAvailability(); }
    }

    // Event Handlers
    public void OnInputAllowedChanged(bool newVal)
    {
        // During the tutorial phase, input-permission changes do not touch slot disabling.
        if (GameController.Instance.CurrentPhase is PhaseTutorial) { return; }
        SetLorePowerCastingDisabled(!newVal);
    }    

    public void OnLoreSlotTapped(GameUILoreSlot tappedSlot)
    {
        // Opens the big dialog only for a filled slot, and only while input is enabled, nothing is
        // animating and the expanded view is closed.
        if (tappedSlot.Model != null 
            && InteractionManager.Instance.GetInputEnabled() 
            && !_isAnimating 
            && !_isExpanded)
        {
            // While a card is casting, taps on other slots are ignored. Tapping the casting card's
            // own slot shows it as ExistingCardNoCast, without the cast button; with no cast
            // pending, the card is shown as ExistingCardPlayer, which has the button.
            if (_castingCard == null || _castingCard == tappedSlot.Model)
            {
                if (_lorePowerCastingDisabled == false)
                {
                    tappedSlot.SetActiveAbility(true);
                    LoreDialogBig.ShowCard(tappedSlot.Model
                        , _loadedPlayer
                        , ((_castingCard == null) ? (GameUILoreDialog.LoreCardShowType.ExistingCardPlayer) : (GameUILoreDialog.LoreCardShowType.ExistingCardNoCast)));

                    // HideActivePowerWhenDismissed removes itself on the first DialogDismissed.
                    // Each tap therefore adds one one-shot subscription that clears the slot
                    // highlight.
                    LoreDialogBig.DialogDismissed += HideActivePowerWhenDismissed;
                }
            }
        }
    }    

    public void OnUseLoreCard(LoreCardBase cardToUse)
    {
        // Both LoreDialogBig and the mini views route here. The method returns when input is off,
        // casting is disabled, or this same card is already casting, so a repeated request does
        // not cast twice.
        if (!InteractionManager.Instance.GetInputEnabled() || _castingCard == cardToUse || _lorePowerCastingDisabled) { return; }

        _castingCard = cardToUse;
        
        StartCoroutine(CoroutineShowLorePowerUsedEffect());
        AudioController.Play(SoundHookID.UI_Lore_Cast);
        // Done is subscribed before PlayCardLocalPlayer, so a completion reported during that call
        // is still received.
        cardToUse.Done += OnCardUseComplete;

        // The dialogs close only when the play call returns true. The slot highlighting below runs
        // in either case.
        if (cardToUse.PlayCardLocalPlayer())
        {
            if (LoreDialogBig.IsVisible) { LoreDialogBig.HideImmediate(); }
            if (IsExpanded) { HideExpandedView(); }
        }
        
        // Only the casting card's slot stays usable and highlighted, until OnCardUseComplete
        // reloads the slots.
        for (int i = 0; i < LoreAbilitySlots.Length; ++i)
        {
            if (LoreAbilitySlots[i].Model == cardToUse)
            {
                LoreAbilitySlots[i].SetUsable(true);
                LoreAbilitySlots[i].SetActiveAbility(true);
            }
            else
            {
                LoreAbilitySlots[i].SetUsable(false);
                LoreAbilitySlots[i].SetActiveAbility(false);
            }
        }
    }

    /// <summary>
    /// Returns where the casting card is drawn: the matching mini view while expanded, or the big
    /// dialog's texture otherwise. Returns Vector3.zero when the view is expanded and no mini view
    /// holds the casting card.
    /// </summary>
    public Vector3 GetCastingLoreCardPos()
    {
        if (_isExpanded)
        {
            for (int i = 0; i < MiniViews.Length; ++i)
            {
                if (MiniViews[i].Model == _castingCard)
                {
                    return MiniViews[i].transform.position;
                }
            }
        }
        else
        {
            return LoreDialogBig.TextureBig.transform.position;
        }

        return Vector3.zero;
    }

    public void OnLoreCardSelected(GameUILoreMiniDialog selectedDialog)
    {
        if (_isAnimating || !InteractionManager.CanInteractWith(selectedDialog.gameObject)) { return; }

        // In discard mode the previous selection's discard view is hidden and the new one is
        // shown, with ParentDiscardView moved onto it, so only one card is marked at a time.
        if (_needsDiscard)
        {
            if (_selectedMiniView != null) { _selectedMiniView.SetDiscardViewVisible(false); }
            
            _selectedMiniView = selectedDialog;
            _selectedMiniView.SetDiscardViewVisible(true);

            ParentDiscardView.transform.position = _selectedMiniView.transform.position;
            ParentDiscardView.gameObject.SetActive(true);
        }
        else
        {
            // Outside discard mode a tap uses the card immediately if it can be played; otherwise
            // the localized cannot-play notification is shown.
            if (selectedDialog.Model.CanLoreCardBePlayed())
            {
                selectedDialog.UseCard();
            }
            else
            {
                GameUIManager.Instance.NotificationArea.TextNotification.ShowText(Localization.Get("UI_GameNotification_LoreCannotBePlayed"));
            }
        }
    }

    public void OnCloseWarningDialog()
    {
        StartCoroutine(CoroutineHideWarningDialog());
    }

    #endregion
        
    /// <summary>
    /// Done handler for the casting card. It clears the casting state, unsubscribes so a later Done
    /// from the same card does not call it again, and reloads after two frames.
    /// </summary>
    private void OnCardUseComplete(LoreCardBase usedCard)
    {
        _castingCard = null;
        usedCard.Done -= OnCardUseComplete;

        StartCoroutine(CoroutineWaitFrameAndReload());
    }

    /// <summary>
    /// Refills the slots by index from the hand in one step, playing the gained effect on any slot
    /// that was empty and now gets a card. Example: slots [A, empty] with hand [A, B] play the
    /// effect at slot 1 only. Because a single particle system is moved to each such slot, it ends
    /// at the last one filled.
    /// </summary>
    private void ReloadPlayerCards(PlayerController player)
    {
        if (player != _loadedPlayer) 
        {
            DebugBehaviour.Log("LoreArea - Reloading player cards which we were not initialized with");
            return;
        }

        LoreCardBase[] loreHand = _loadedPlayer.GetLoreHand();

        for (int i = 0; i < LoreAbilitySlots.Length; ++i)
        {
            if (LoreAbilitySlots[i].Model == null && loreHand[i] != null)
            {
                ShowLorePowerGainedEffect(LoreAbilitySlots[i]);
            }
            LoreAbilitySlots[i].LoadLoreCard(loreHand[i]);
        }
    }

    private void LoadLoreWidgetForFaction(Faction faction, Color32 tintColor)
    {
        MatLoreGlobe.color = tintColor;
        UpdateEffectColoring(tintColor);

        // Uthuk gets its own widget texture; every other faction uses the Daqan one.
        string texturePath = "Factions/LoreWidget_";
        switch (faction)
        {
            case Faction.Uthuk: texturePath += "Uthuk"; break;
            default: texturePath += "Daqan"; break;
        }

        UITextureResourceWrapper.ResourceWrapperLoad(TexLoreWidget, texturePath);
    }

    private void UpdateEffectColoring(Color tintColor)
    {
        // Passing true includes inactive children, so effects that are currently hidden are
        // already tinted when they are next shown.
        ParticleColorer[] colorers = GetComponentsInChildren<ParticleColorer>(true);
        for (int i = 0; i < colorers.Length; ++i)
        {
            colorers[i].TintColor = tintColor;
        }
    }

    private void OnLoreCardCancelled(LoreCardBase loreCancelled)
    {
    }
    
    private IEnumerator CoroutineWaitFrameAndReload()
    {
        yield return null;
        yield return null;

        // Two frames pass before the availability check and the slot reload run.
        _loadedPlayer.CheckLoreCardAvailability();        

        ReloadPlayerCards(_loadedPlayer);
    }

    private IEnumerator CoroutineHideWarningDialog()
    {
        AudioController.Play(SoundHookID.UI_MenuSlideOut);
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenMaxWarningDialog));
        TweenMaxWarningDialog.gameObject.SetActive(false);
    }

    private IEnumerator CoroutineShowInitial()
    {
        TweenExpandedHUD.gameObject.SetActive(true);
        
        // Slides the HUD up 200 units into TweenExpandedHUD.from over 0.5 s, then retargets the
        // tween to run from that point to Vector3.zero for later forward plays. Example: with from
        // at (0,-300,0), the HUD animates from (0,-500,0) to (0,-300,0).
        Vector3 finalPos = TweenExpandedHUD.from;
        Vector3 startPos = new Vector3(finalPos.x, finalPos.y - 200f, finalPos.z);

        yield return StartCoroutine(FENVIBEXTools.CoroutineStartTween(TweenExpandedHUD, startPos, finalPos, 0.5f));

        TweenExpandedHUD.from = finalPos;
        TweenExpandedHUD.to = Vector3.zero;
        TweenExpandedHUD.ResetToBeginning();
    }

    private IEnumerator CoroutineAnimateLoreArea(bool hideWidget)
    {
        if (hideWidget)
        {
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(TweenHideLoreWidget));
        }
        else 
        {
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenHideLoreWidget));
        }
    }
    
    private IEnumerator CoroutineShowExpandedLoreView(PlayerController player, bool withMaxDialog)
    {
        // _isExpanded is set first so slot taps are blocked for the whole opening.
        _isExpanded = true;
        TweenShowExpandedDarkening.gameObject.SetActive(true);
        FENVIBEXTools.ResetPlayForward(TweenShowExpandedDarkening);
        
        if (withMaxDialog)
        {
            AudioController.Play(SoundHookID.UI_MenuSlideIn);
            TweenMaxWarningDialog.gameObject.SetActive(true);            
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(TweenMaxWarningDialog));

            // The sequence pauses until the warning dialog's GameObject is deactivated, which
            // CoroutineHideWarningDialog does after OnCloseWarningDialog is called.
            while (TweenMaxWarningDialog.gameObject.activeInHierarchy)
            {
                yield return null;
            }
        }

        GameUIManager.Instance.NotificationArea.LoreNotification.Hide();
        AudioController.Play(SoundHookID.UI_Lore_ExplodeView_Appear);

        SpritePhaseIcon.spriteName = GameController.Instance.CurrentPhase.PhaseSpriteIcon;
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(TweenExpandedHUD));
        FxLoreExpandedViewOpen.SetActive(true);

        LoreCardBase[] cards = player.GetLoreHand();
        // Mini views map to hand entries by index. Views past the end of the hand, or for empty
        // entries, are hidden, and a card whose slot is force-disabled is shown but marked
        // unusable.
        for (int i = 0; i < MiniViews.Length; ++i)
        {
            if (i >= cards.Length || cards[i] == null)
            {
                MiniViews[i].HideImmediate();
            }
            else
            {
                MiniViews[i].ShowCard(cards[i], player);
                if (i < LoreAbilitySlots.Length && LoreAbilitySlots[i].ForceDisabled)
                {
                    MiniViews[i].SetUseable(false);
                }
            }
        }

        // Input unlocks only after the HUD tween finishes and all mini views are filled.
        _isAnimating = false;
    }

    private IEnumerator CoroutineHideExpandedLoreView()
    {
        // Reverses the opening: the discard marker and open effect are turned off, the darkening
        // is reversed, visible mini cards are hidden, and after 0.4 s the HUD tween is reversed.
        // The flags clear only at the end, so input stays blocked throughout.
        ParentDiscardView.gameObject.SetActive(false);
        FxLoreExpandedViewOpen.SetActive(false);
        FxLoreExpandedViewClose.SetActive(true);
        
        FENVIBEXTools.ResetPlayReverse(TweenShowExpandedDarkening);

        GameUILoreMiniDialog curView = null;
        for (int i = 0; i < MiniViews.Length; ++i)
        {
            curView = MiniViews[i];
            if (curView.gameObject.activeInHierarchy)
            {
                curView.HideCard();
            }
        }

        AudioController.Play(SoundHookID.UI_Lore_ExplodeView_Close);
        yield return new WaitForSeconds(0.4f);
        
        GameUIManager.Instance.DialogDarkening.HideDarkening();
        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenExpandedHUD));

        _isExpanded = false;
        _isAnimating = false;        
        FxLoreExpandedViewClose.SetActive(false);
        TweenShowExpandedDarkening.gameObject.SetActive(false);
    }

    private IEnumerator CoroutineDiscardCard(GameUILoreMiniDialog toDiscard)
    {
        ParentDiscardView.gameObject.SetActive(false);
        toDiscard.SetDiscardViewVisible(false);

        AudioController.Play(SoundHookID.UI_Lore_Discard_Power);
        // The slot at the discarded mini view's index is emptied at once, before the shrink
        // animation. Mini views past the slot count have no slot to clear.
        for (int i = 0; i < MiniViews.Length; ++i)
        {
            if (i >= LoreAbilitySlots.Length) { continue; }

            if (toDiscard == MiniViews[i])
            {
                LoreAbilitySlots[i].LoadLoreCard(null);                
            }
        }

        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(toDiscard.TweenScale));

        toDiscard.HideImmediate();
        // After the discarded view is hidden, this area stops being the manager's active dialog.
        GameUIManager.Instance.ActiveDialog = null;

        yield return new WaitForSeconds(0.5f);

        // The discard is reported only after the animation and a 0.5 s pause; _isAnimating stays
        // true until then.
        LoreCardDiscarded(toDiscard.Model);
        
        _isAnimating = false;
    }
    
    private IEnumerator CoroutineShowLorePowerUsedEffect()
    {
        FxLorePowerUsed.gameObject.SetActive(true);

        // Stopping before Play makes a repeat cast replay the effect from the start. The object is
        // deactivated once the system stops playing.
        if (FxLorePowerUsed.isPlaying) { FxLorePowerUsed.Stop(); }
        FxLorePowerUsed.Play();

        while (FxLorePowerUsed.isPlaying)
        {
            yield return null;
        }

        FxLorePowerUsed.gameObject.SetActive(false);
    }
        
    private IEnumerator CoroutineShowLorePointGainedEffect()
    {
        
        FxLorePointGained.gameObject.SetActive(true);

        // Same restart-and-wait pattern as the power-used effect; ShowLoreQtyChange stops and
        // restarts this coroutine by name.
        if (FxLorePointGained.isPlaying) { FxLorePointGained.Stop(); }
        FxLorePointGained.Play();

        while (FxLorePointGained.isPlaying)
        {
            yield return null;
        }

        FxLorePointGained.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlike the other two effects, this one is not deactivated after it stops playing.
    /// </summary>
    private void ShowLorePowerGainedEffect(GameUILoreSlot loreSlot)
    {
        FxLorePowerGained.transform.position = loreSlot.transform.position;
        FxLorePowerGained.gameObject.SetActive(true);
        
        if (FxLorePowerGained.isPlaying) { FxLorePowerGained.Stop(); }
        FxLorePowerGained.Play();
    }

    /// <summary>
    /// One-shot DialogDismissed handler added in OnLoreSlotTapped. It clears the highlight on every
    /// slot, not only the one that was tapped.
    /// </summary>
    private void HideActivePowerWhenDismissed()
    {
        LoreDialogBig.DialogDismissed -= HideActivePowerWhenDismissed;
        for (int i = 0; i < LoreAbilitySlots.Length; ++i)
        {
            LoreAbilitySlots[i].SetActiveAbility(false);
        }
    }

    private void RegisterEvents()
    {
        // Unsubscribing first means that repeated calls from Awake and LoadPlayer leave a single
        // subscription per handler. InputAllowedChanged is joined only if the InteractionManager
        // instance exists at that moment.
        UnregisterEvents();
        foreach (GameUILoreSlot loreSlot in LoreAbilitySlots)
        {
            loreSlot.LoreTapped += OnLoreSlotTapped;
        }

        foreach (GameUILoreMiniDialog miniView in MiniViews)
        {
            miniView.CardSelected += OnLoreCardSelected;
            miniView.CardUsed += OnUseLoreCard;
        }
    
        LoreDialogBig.CardUsed += OnUseLoreCard;
        if (InteractionManager.Instance != null)
        {
            InteractionManager.Instance.InputAllowedChanged += OnInputAllowedChanged;
        }
    }

    private void UnregisterEvents()
    {
        foreach (GameUILoreSlot loreSlot in LoreAbilitySlots)
        {
            loreSlot.LoreTapped -= OnLoreSlotTapped;
        }

        foreach (GameUILoreMiniDialog miniView in MiniViews)
        {
            miniView.CardSelected -= OnLoreCardSelected;
            miniView.CardUsed -= OnUseLoreCard;
        }

        LoreDialogBig.CardUsed -= OnUseLoreCard;
        if (InteractionManager.Instance != null)
        {
            InteractionManager.Instance.InputAllowedChanged -= OnInputAllowedChanged;
        }
    }
}
