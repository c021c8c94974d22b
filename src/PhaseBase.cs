/*
 * Abstract Unity component that the game's turn phases build on. BeginPhase caches the
 * GameController and GameUIManager singletons, loads this phase into the phase panel, picks the
 * current player's win condition and records where every living unit stands. For human players it
 * also subscribes the input and lore handlers; EndPhase and PausePhase remove them, and
 * ResumePhase reloads the player panels before adding them back. In networked games, phases send
 * phase-done messages and a coroutine polls a flag, set from outside through IsNetworkPhaseDone,
 * until the other side reports. Further coroutines let the AI choose, draw, play and trim lore
 * cards from its current orders.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public abstract class PhaseBase: MonoBehaviour
{
    protected string _phaseName;

    protected GameController _gameController;
    protected GameUIManager _gameUI;
    protected WinConditionBase _curWC;

    private int _currentSubPhase = 0;
    /// <summary>
    /// Set once the defensive-card notification has been shown. Nothing here sets it back to false,
    /// so the notice appears at most once for the life of this component.
    /// </summary>
    private bool _showedDefensiveLoreNotification = false;

    /// <summary>
    /// True when both expected Network Phase Done messages have been received.
    /// Set by ApplicationManager, used by ongoing Coroutine
    /// </summary>
    protected bool _networkPhaseDone;

    // Key = UnitController, Value = HexController
    protected Dictionary<UnitController, HexController> _phaseStartLocations = new Dictionary<UnitController, HexController>();

    // Quick lambda reusable.
    static Predicate<UnitController> IsLiving = (unit) =>
    {
        // A unit counts as living only when the unit, its data and a false IsDead are all present,
        // so null entries and dead units are both filtered out.
        return unit != null && unit.UnitData != null && !unit.UnitData.IsDead;
    };

    #region Properties & Events

    /// <summary>
    /// The wait coroutine reads this flag once per frame, so setting it to true from outside ends
    /// the wait on the next frame.
    /// </summary>
    public bool IsNetworkPhaseDone {
        get { return _networkPhaseDone; }
        set { _networkPhaseDone = value; }
    }

    /// <summary>
    /// The base phase has no icon. Subclasses override this to supply one.
    /// </summary>
    public virtual string PhaseSpriteIcon {
        get { return string.Empty; }
    }

    #endregion

    protected abstract void AIBeginPhase();

    #region Public Functions

    public virtual void BeginPhase()
    {
        // These cached singletons are used by EndPhase, IsPhaseDone, RegisterEvents and the lore
        // coroutines, so BeginPhase must run before any of them.
        _gameController  = GameController.Instance;
        _gameUI          = GameUIManager.Instance;

        _gameUI.PhaseArea.LoadPhase(this);
        _gameController.UpdateScoreboard();

        // The win condition is looked up by the current player's ID before goals are recalculated.
        _curWC = _gameController.CurrentMission.GetWinConditionForPlayerID(_gameController.CurrentPlayer.Data.ID);
        _gameController.CurrentMission.CalculateGoals();

        // This calls the lore-hand hook with the current player so subclasses can refresh lore
        // state at phase start. The base hook does nothing.
        OnLoreHandChanged(_gameController.CurrentPlayer);

        // The snapshot is taken before anything in the phase moves, so GetStartHexForUnit later
        // reports where each unit began this phase.
        InitializePhaseStartLocations();

        _gameController.CurrentPlayer.CheckLoreCardAvailability();

        // AI players get no input or tap handlers; only human turns listen to selection and UI
        // events.
        if (!_gameController.CurrentPlayer.IsAI)
        {
            RegisterEvents();
        }

        // Only the local current player announces the phase start, and deployment phases never do.
        // The message carries ToString(), which on a MonoBehaviour is the object name together
        // with its type.
        if (NetworkController.IsNetGameConnected && _gameController.CurrentPlayer.IsLocalPlayer && !(this is PhaseDeployment))
        {
            NetworkMessageController.SendMessage(new NetMessagePhaseBegin(ToString()), true);
        }
    }

    public virtual void EndPhase()
    {
        // End it out cleanly in case user had it expanded.
        if (_gameUI.LoreArea.IsExpanded)
        {
            // The lore panel is collapsed while its tap handler is still attached; once events are
            // removed, nothing in this phase would collapse it.
            _gameUI.LoreArea.HideExpandedView();
        }

        UnregisterEvents();

        // This stops every coroutine started on this component, including an unfinished network
        // wait or lore-card sequence.
        StopAllCoroutines();
    }

    public HexController GetStartHexForUnit(UnitController unit)
    {
        // It returns null both for a null unit and for a unit missing from the start snapshot,
        // such as one that was dead or not yet present when BeginPhase ran; only the missing case
        // is logged.
        if (unit == null) { return null; }

        if (!_phaseStartLocations.ContainsKey(unit))
        {
            DebugBehaviour.Log("Cannot find " + unit + " start hex");
            return null;
        }

        return _phaseStartLocations[unit];
    }

    public virtual void PausePhase()
    {
        // Pausing only detaches the handlers. Coroutines that are already running keep going.
        UnregisterEvents();
    }

    public virtual void ResumePhase()
    {
        // In pass-and-play, the two panels are always filled with the players whose IDs are 0 and
        // 1, and the lore panel follows the current player. Otherwise the local player fills the
        // player panel, and the current player goes to the enemy panel if hostile, or to the lore
        // panel if not.
        if (GameController.Instance.CurrentMission.IsPassAndPlay)
        {
            GameUIManager.Instance.PlayerArea.LoadPlayer(GameController.Instance.GetPlayerForID(0), true, false);
            GameUIManager.Instance.EnemyArea.LoadPlayer(GameController.Instance.GetPlayerForID(1), true, false);
            GameUIManager.Instance.LoreArea.LoadPlayer(GameController.Instance.CurrentPlayer);
        }
        else
        {
            GameUIManager.Instance.PlayerArea.LoadPlayer(GameController.Instance.LocalPlayer, false, NetworkController.IsNetGameConnected);

            if (GameController.Instance.CurrentPlayer.IsEnemyToLocalPlayer)
            {
                GameUIManager.Instance.EnemyArea.LoadPlayer(GameController.Instance.CurrentPlayer, true, false);
            }
            else
            {
                GameUIManager.Instance.LoreArea.LoadPlayer(GameController.Instance.CurrentPlayer);
            }
        }
        // RegisterEvents removes the handlers before adding them, so resuming cannot leave
        // duplicate subscriptions.
        RegisterEvents();
    }

    public virtual bool IsPhaseDone()
    {
        // A human turn played on the other machine is treated as done here. Local and AI turns are
        // done only when progress reaches 1; Approximately accepts near values such as 0.9999999f.
        // The base progress is 0, so without an override they never finish.
        if (!_gameController.CurrentPlayer.IsAI && _gameController.LocalPlayer != _gameController.CurrentPlayer)
        {
            return true;
        }
        
        // Return if percent complete fuzzy comparison true.
        return Mathf.Approximately(GetPhaseProgressPercent(), 1f);
    }

    public void SendGameOver()
    {
        // The game-over flag is set locally before the message goes out. Unlike SendNetPhaseDone,
        // this does not check for a connection or the local player.
        GameController.Instance.IsGameOver = true;
        NetworkMessageController.SendMessage(new NetMessageGameOver(), true);
    }

    /// <summary>
    /// Call this a phase where both network participants need to wait for one another.
    /// </summary>
    /// <returns>The wait for other player.</returns>
    public IEnumerator CoroutineWaitForOtherPlayer()
    {
        // Offline, the coroutine ends at once. Online, it announces this side's phase done and
        // then blocks until the other side's message sets the flag.
        if (!NetworkController.IsNetGameConnected)
            yield break;

        NetworkMessageController.SendMessage(new NetMessagePhaseDone(), true);
        yield return StartCoroutine(CoroutineWaitForNetworkPhaseDone());
    }

    /// <summary>
    /// Intended to be overridden by Phase.  It will be called at a valid point in Phase where network users are ready
    /// to play.
    /// </summary>
    protected virtual IEnumerator CoroutineOnCommit()
    {
        yield break;
    }

    #endregion

    #region Virtual Functions

    protected virtual void RegisterEvents()
    {
        // Removing a delegate that is not subscribed does nothing in C#, so this first pass is
        // harmless and prevents double handlers when register is called again.
        UnregisterEvents();

        InteractionManager interactionManager = InteractionManager.Instance;
        interactionManager.SelectedHex       += OnSelectedHex;
        interactionManager.SelectedUnit      += OnSelectedUnit;
        interactionManager.SelectedNothing   += OnSelectNothing;
        _gameController.Saving               += OnSaving;

        _gameUI.LoreArea.LoreQtyTapped += OnLoreTapped;
        _gameUI.PhaseArea.PhaseTapped  += OnPhaseAdvanceTapped;
    }

    protected virtual void UnregisterEvents()
    {
        InteractionManager interactionManager = InteractionManager.Instance;
        interactionManager.SelectedHex       -= OnSelectedHex;
        interactionManager.SelectedUnit      -= OnSelectedUnit;
        interactionManager.SelectedNothing   -= OnSelectNothing;

        _gameUI.LoreArea.LoreQtyTapped -= OnLoreTapped;
        _gameUI.PhaseArea.PhaseTapped  -= OnPhaseAdvanceTapped;

        _gameController.Saving -= OnSaving;
    }

    /// <summary>
    /// Call this a phase where both network participants need to wait for one another.
    /// </summary>
    /// <returns>The wait for other player.</returns>
    protected IEnumerator CoroutineWaitForNetworkPhaseDone()
    {
        if (!NetworkController.IsNetGameConnected)
            yield break;

        // The enemy panel shows a thinking animation while the loop yields one frame at a time.
        _gameUI.EnemyArea.SetThinkingAnimationVisible(true, true);
        while (!_networkPhaseDone)
        {
            yield return null;
        }

        DebugBehaviour.Log("Finished wait for: " + this);

        // The subclass hook runs before the thinking animation is hidden.
        NetPhaseDone();
        _gameUI.EnemyArea.SetThinkingAnimationVisible(false, false);
    }

    protected virtual void NetPhaseDone()
    {
    }

    protected void SendNetPhaseDone()
    {
        // Only the local player whose turn it is sends the message, so each phase reports done
        // from one side.
        if (NetworkController.IsNetGameConnected && _gameController.CurrentPlayer.IsLocalPlayer)
            NetworkMessageController.SendMessage(new NetMessagePhaseDone(), true);
    }

    protected virtual void OnCommit()
    {
    }

    #endregion

    #region Event Handlers

    protected virtual void OnSelectedHex(HexController sourceObject)
    {
    }
    protected virtual void OnSelectedUnit(UnitController sourceObject)
    {
    }
    protected virtual void OnSelectNothing()
    {
    }

    protected virtual void OnTapHoldUnitStart(UnitController selectedUnit)
    {
    }
    protected virtual void OnTapHoldUnitEnd(UnitController unitDeselected)
    {
    }

    protected virtual void OnLoreTapped()
    {
        // Each tap toggles the expanded lore view.
        if (_gameUI.LoreArea.IsExpanded)
        {
            _gameUI.LoreArea.HideExpandedView();
        }
        else
        {
            _gameUI.LoreArea.ShowExpandedView();
        }
    }
    protected virtual void OnPhaseAdvanceTapped()
    {
    }

    #endregion

    #region Virtual Functions

    /// <summary>
    /// Perform bookkeeping to get an update on where we are progress wise with the phase.
    /// </summary>
    public virtual void UpdatePhaseProgress()
    {
    }
    protected virtual float GetPhaseProgressPercent()
    {
        return 0f;
    }
    protected virtual void OnSaving()
    {
    }

    protected virtual void OnLoreHandChanged(PlayerController playerChanged)
    {
    }

    #endregion

    #region Phase Logic

    protected void InitializePhaseStartLocations()
    {
        // Clearing first matters because Dictionary.Add throws on a key that is already present.
        // Without it, a second call would fail on units left from the previous snapshot.
        _phaseStartLocations.Clear();

        // A null result from FindUnits leaves the snapshot empty.
        var units = UnitManager.FindUnits(IsLiving);

        if (units != null)
        {
            foreach (var unit in units)
            {
                _phaseStartLocations.Add(unit, unit.CurrentHex);
            }
        }
    }

    #endregion

    #region Lore Cards

    protected IEnumerator CoroutineTryPlayAdhocLoreCard()
    {
        // If CanPlay, draw it, then delay .3, then play adhoc card, then continue
        PlayerController curController = _gameController.CurrentPlayer;
        // The orders come from the current player's lore hand. If there are none, the coroutine
        // ends without drawing or playing.
        AIOrders.LoreOrderAI loreOrderAI = curController.LoreHand.CurOrders.LoreOrders;
        if (loreOrderAI == null)
            yield break;
        bool performOffensive = (loreOrderAI.PlayOffensiveCard);
        // A defensive play is considered only for players who are not enemies of the local player.
        bool performDefensive = (loreOrderAI.PlayDefensiveCard && !curController.IsEnemyToLocalPlayer);

        LoreCardBase adhocToPlay = null;
        ILoreAdhoc adhocPlayInstance = null;

        // All card selection sits inside this branch. If no offensive play is requested,
        // adhocToPlay stays null and the draw and play steps below are skipped.
        if (performOffensive)
        {
            // The search covers only the ordered offensive card when one is set; otherwise it
            // covers the player's whole deck.
            IEnumerable<LoreCardBase> loreCards = loreOrderAI.OffensiveCardToPlay != null ? new LoreCardBase[] { loreOrderAI.OffensiveCardToPlay } : curController.LoreCardDeck;
            List<LoreCardBase> adhocPossible = new List<LoreCardBase>();

            using (IEnumerator<LoreCardBase> loreCard = loreCards.GetEnumerator())
            {
                LoreCardBase curLoreCard;
                while (loreCard.MoveNext())
                {
                    curLoreCard = loreCard.Current;


                    // Perform the cards are equal, in which case we chose a random card.
                    if (performOffensive && performDefensive)
                    {
                        // Reached at most once: after the coin flip, Next(0, 2) returning 0 or 1,
                        // exactly one flag stays true, so later cards never re-enter here.
                        performOffensive = false;
                        performDefensive = false;

                        // Randomly choose which one we'll prefer.
                        switch (AIBaseLogic.RandomInstance.Next(0, 2))
                        {
                            // Prefer offensive first
                            case 0:
                                performOffensive = true;
                                break;
                            // Prefer defensive first
                            case 1:
                                performDefensive = true;
                                break;
                        }
                    }

                    // A candidate must have the wanted play type, be playable, implement
                    // ILoreAdhoc and report that playing now is possible. The first match clears
                    // the other flag, which locks the direction for the rest of the loop.
                    if (performOffensive)
                    {
                        // If the cards don't match, keep looking
                        if (curLoreCard.GetPlayType != LoreCardBase.LoreCardPlayType.Offensive ||
                            !curLoreCard.CanLoreCardBePlayed() ||
                            !(curLoreCard is ILoreAdhoc) ||
                            !((ILoreAdhoc)curLoreCard).IsPlayNowPossible())
                        {
                            continue;
                        }
                        else
                        {
                            performDefensive = false;
                        }
                    }
                    else if (performDefensive)
                    {
                        // If the cards don't match, keep looking
                        if (curLoreCard.GetPlayType != LoreCardBase.LoreCardPlayType.Defensive ||
                            !curLoreCard.CanLoreCardBePlayed() ||
                            !(curLoreCard is ILoreAdhoc) ||
                            !((ILoreAdhoc)curLoreCard).IsPlayNowPossible())
                        {
                            continue;
                        }
                        else
                        {
                            performOffensive = false;
                        }
                    }

                    // Every matching card is collected here, not only the first, so the target
                    // checks below can choose among them.
                    adhocPossible.Add(curLoreCard);
                }
            }

            // The first candidate whose single target, or any of whose multiple targets, is the
            // ordered TargetUnit is chosen.
            if (performOffensive)
            {
                // Offensive adhoc is always unit targetted
                AIOrders.LoreOrderUnitTargets unitTargetOrders = loreOrderAI.OffensiveTargetOrders;
                float startTime = Time.time;
                float maxTime = startTime + 6f;

                foreach (LoreCardBase adhocPossibility in adhocPossible)
                {
                    // Does the current card have the requested target?
                    UnitController curTarget = null;

                    if (adhocPossibility is ILoreTargetSingleUnit)
                        curTarget = ((ILoreTargetSingleUnit)adhocPossibility).Target;
                    else if (adhocPossibility is ILoreTargetMultipleUnits)
                    {
                        using (IEnumerator<UnitController> curMultiUnits = ((ILoreTargetMultipleUnits)adhocPossibility).Target.GetEnumerator())
                        {
                            while (curMultiUnits.MoveNext())
                            {
                                UnitController curUnit = curMultiUnits.Current;
                                if (curUnit != unitTargetOrders.TargetUnit)
                                    continue;

                                curTarget = curUnit;
                                break;
                            }
                        }
                    }

                    // Candidates with no target, or with a target other than the ordered unit, are
                    // passed over.
                    if (curTarget == null || curTarget != unitTargetOrders.TargetUnit)
                        continue;
                    adhocToPlay = adhocPossibility;
                    break;
                }
            }
            else if (performDefensive)
            {
                // Only some defensive are unit targetted
                if (loreOrderAI.OffensiveCardToPlay == loreOrderAI.DefensiveCardToPlay)
                {
                    // When the offensive and defensive orders name the same card, the first
                    // collected candidate is used, so this case needs at least one candidate in
                    // the list.
                    adhocToPlay = adhocPossible[0];
                }
                else if (loreOrderAI.OffensiveCardToPlay != null)
                {
                    // Single-target cards must aim at the defensive target unit; cards of other
                    // kinds pass through. The loop never yields, so Time.time stays fixed and
                    // elapsed time is 0. A WaitTime of 0 therefore breaks out with nothing chosen,
                    // while a WaitTime of 2 takes the first eligible card.
                    AIOrders.LoreOrderUnitTargets unitTargetOrders = loreOrderAI.DefensiveTargetOrders;
                    float startTime = Time.time;
                    float maxTime = startTime + 6f;

                    foreach (LoreCardBase adhocPossibility in adhocPossible)
                    {
                        if (adhocPossibility is ILoreTargetSingleUnit)
                        {
                            UnitController curTarget = ((ILoreTargetSingleUnit)adhocPossibility).Target;
                            if (curTarget == null || curTarget != unitTargetOrders.TargetUnit)
                                continue;
                        }

                        // Break if time is exceeded
                        float curTime = Time.time;
                        if (curTime > maxTime)
                            break;

                        // Break if time has elapsed
                        float elapsedTime = curTime - startTime;
                        if (elapsedTime >= unitTargetOrders.WaitTime)
                            break;

                        adhocToPlay = adhocPossibility;
                        break;
                    }
                }
            }
        }

        if (adhocToPlay != null)
        {
            // The hand is topped up to MAX_CARDS_BEFORE_ATTACK, then the chosen card is played and
            // the hand is trimmed to TrimToSize. Each step is awaited before the next one starts.
            yield return StartCoroutine(curController.LoreHand.CoroutineDrawToAmt(LoreHand.MAX_CARDS_BEFORE_ATTACK));

            yield return StartCoroutine(CoroutinePlayLoreCardAI(adhocToPlay));

            yield return StartCoroutine(curController.LoreHand.CoroutineTrimHand(curController.LoreHand.TrimToSize));
        }
    }

    protected IEnumerator CoroutinePlayLoreCardAI(LoreCardBase loreCard)
    {
        // Cards that fail the AI check end the coroutine quietly. Otherwise the card's own
        // enemy-played sequence runs to completion.
        if (!CanPlayLoreCardAI(loreCard))
            yield break;

        yield return StartCoroutine(loreCard.CoroutineEnemyLoreCardPlayed());
    }

    protected void ShowDefensiveLoreNotification()
    {
        // The notice is skipped for enemy players and once it has been shown. Otherwise the first
        // defensive card whose last playability check passed triggers it.
        if (_gameController.CurrentPlayer.IsEnemyToLocalPlayer || _showedDefensiveLoreNotification)
            return;

        // Show a notification when a defensive card becomes available to play
        foreach (LoreCardBase loreCard in _gameController.CurrentPlayer.GetLoreHand())
        {
            if (loreCard != null && loreCard.GetPlayType == LoreCardBase.LoreCardPlayType.Defensive && loreCard.IsPlayableLastCheck)
            {
                _gameUI.NotificationArea.TextNotification.ShowText(Localization.Get("UI_GameNotification_DefensivePlayable"));
                _showedDefensiveLoreNotification = true;
                break;
            }
        }
    }


    // Does a simple lore card check, like Lore amount, etc..
    // Does NOT calculate Start/End Turn played count
    bool CanPlayLoreCardAI(LoreCardBase loreCard)
    {
        // We do nothing if card doesn't exist
        if (loreCard == null)
            return false;

        // Can card be played?
        if (!loreCard.CanLoreCardBePlayed())
            return false;

        // Check what the card does and return if needed
        LoreCardBase.LoreCardPlayType curPlayType = loreCard.GetPlayType;
        // A card of either type is refused only when orders exist for that type and name a
        // different card. Any other play type passes. These checks read AIBaseLogic.CurrentOrders,
        // not the player's LoreHand orders used by the adhoc coroutine.
        switch (curPlayType)
        {
            case LoreCardBase.LoreCardPlayType.Offensive:
                // If we regular offensive cards, then return true if card matches
                // The AI offensive card to play
                if (AIBaseLogic.CurrentOrders.HasLoreOrders(LoreCardBase.LoreCardPlayType.Offensive) && AIBaseLogic.CurrentOrders.LoreOrders.OffensiveCardToPlay != loreCard)
                    return false;
                break;

            case LoreCardBase.LoreCardPlayType.Defensive:
                // If we regular defensive cards, then return true if card matches
                // The AI defensive card to play
                if (AIBaseLogic.CurrentOrders.HasLoreOrders(LoreCardBase.LoreCardPlayType.Defensive) && AIBaseLogic.CurrentOrders.LoreOrders.DefensiveCardToPlay != loreCard)
                    return false;
                break;
        }

        return true;
    }
    #endregion
    #region Targeted Lore Cards

    public IEnumerator CoroutineTryPlannedTargetLoreCard(UnitController target)
    {
        if (target == null)
            yield break;

        // Only the ordered offensive card is considered here, and it is played only if it targets
        // a single unit and that unit is the given target.
        AIOrders.LoreOrderAI loreOrders = AIBaseLogic.CurrentOrders.LoreOrders;
        if (loreOrders == null)
            yield break;

        if (loreOrders.OffensiveCardToPlay != null)
        {
            LoreCardBase cardToPlay = loreOrders.OffensiveCardToPlay;
            ILoreTargetSingleUnit unitTargeter = cardToPlay as ILoreTargetSingleUnit;
            if (unitTargeter != null && unitTargeter.Target == target)
            {
                yield return StartCoroutine(CoroutinePlayLoreCardAI(cardToPlay));
            }
        }
    }

    #endregion
    #region Misc

    /// <summary>
    /// The base version does nothing. Phases that can be cut short override it.
    /// </summary>
    public virtual void ForcePhaseEnd()
    {
    }

    #endregion
}
