/*
 * Runs the combat step of a turn: the current player picks an activated unit that can attack, then
 * an enemy in range, and a coroutine resolves the fight one die face at a time. The chosen pair
 * lives in _attackAttacker and _attackDefender, while _unitsOrdered holds units treated as
 * finished. Both feed the highlights, the unit queue and the progress bar. A second tap on the
 * chosen defender starts CoroutineCombatSequence, which resolves the strikes, deaths and advance,
 * then picks the next unit. AI players loop over best targets, remote human turns wait for the
 * network, and committing leads to mobility or end of turn.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PhaseAttack : PhaseBase
{
    public const string kPhaseIcon = "PhaseCombat";

    private const string kNameLocKey = "UI_PhaseName_Attack";

    /// <summary>
    /// Current defender choice. It is set by the first tap on an enemy in _potentialDefenders, and
    /// a second tap on that same unit starts combat. It is cleared whenever a new attacker is
    /// selected, on deselect, and after combat.
    /// </summary>
    private UnitController _attackDefender;
    /// <summary>
    /// Current attacker. It is set only when the selected friendly unit has at least one attackable
    /// hex, and null otherwise. While it is non-null, taps go to SelectingOtherUnit instead of
    /// starting a fresh selection.
    /// </summary>
    private UnitController _attackAttacker;
    /// <summary>
    /// Held true for the whole of CoroutineCombatSequence. A second sequence started meanwhile
    /// spins until it clears, and taps on the unit queue are ignored while it is set.
    /// </summary>
    private bool _attackInProgress = false;
    /// <summary>
    /// Raised just before the local attack message is sent. In a connected game the combat sequence
    /// polls it for up to 5 seconds and then forces it false, so anything that lowers it sooner
    /// shortens that wait.
    /// </summary>
    public static bool IsWaitingForHandshake = false;

    /// <summary>
    /// Units counted as done for this phase. BeginPhase seeds it with activated units that cannot
    /// attack, and a confirmed skip fills it. Any unit in it is left out of the queue, refused as
    /// an attacker and excluded from the can-attack count in the progress bar.
    /// </summary>
    List<UnitController> _unitsOrdered
        = new List<UnitController>();

    /// <summary>
    /// Enemy units standing on the current attacker's attackable hexes. It is rebuilt each time
    /// SelectingNewUnit finds targets, and a tapped enemy must be in it to become the defender.
    /// </summary>
    HashSet<UnitController> _potentialDefenders
        = new HashSet<UnitController>();

    public override string PhaseSpriteIcon { get { return kPhaseIcon; } }
    public bool AttackInProgress { get { return _attackInProgress; } }

    //---------------------------------------------------------------------------
    private void Awake()
    {
        _phaseName = Localization.Get(kNameLocKey);
    }

    //---------------------------------------------------------------------------
    public override void BeginPhase()
    {
        // Base setup runs first, then the ordered list is reset, because the highlights, progress
        // and selection below all read it.
        base.BeginPhase();
        InitializeUnitCollections();

        // There are three paths. An AI player goes to AIBeginPhase. A human in a networked,
        // non-pass-and-play game whose turn it is not waits for the network. Otherwise the local
        // human gets highlights and a selection.
        if (!_gameController.CurrentPlayer.IsAI)
        {
            //if (it isn't pass and play && it isn't my turn)
            if (!_gameController.CurrentMission.IsPassAndPlay &&
                !(_gameController.CurrentPlayer == _gameController.LocalPlayer))
            {
                // This client sets up no highlights, queue or selection here; the phase ends when
                // the network reports the other player done.
                StartCoroutine(CoroutineWaitForNetworkPhaseDone());
            }
            else
            {
                NetworkMessageController.SendMessage(new NetMessageSyncPlayer(true));

                ShowUnitsThatCanAttack();
                UpdatePhaseProgress();

                // Passing the current selection keeps it selected if it still has targets and is
                // not in _unitsOrdered; otherwise the first qualifying activated unit in camera
                // order is chosen.
                FocusAndSelectNextAttackableUnit(_gameController.SelectedUnit);
            }
        }

        // AI Begin Phase
        if (_gameController.CurrentPlayer.IsAI)
        {
            AIBeginPhase();
        }
    }

    //---------------------------------------------------------------------------
    private void InitializeUnitCollections()
    {
        // The list lives on the component and survives between phases, so it is emptied before
        // reseeding.
        _unitsOrdered.Clear();
        IEnumerable<UnitController> activatedUnits = _gameController.CurrentPlayer.GetActivatedUnits();
        if (activatedUnits != null)
        {
            foreach (UnitController activatedUnit in activatedUnits)
            {
                // An activated unit that already cannot attack is marked done from the start.
                // Every later check against _unitsOrdered then treats it as finished.
                if (!activatedUnit.CanAttack())
                {
                    AddUnitOrdered(activatedUnit);
                }
            }
        }
    }

    //---------------------------------------------------------------------------
    private void UpdateUnitQueue()
    {
        // On a turn belonging to an enemy of the local player the queue is emptied, so a watching
        // player sees no queue.
        if (_gameController.CurrentPlayer.IsEnemyToLocalPlayer)
        {
            _gameUI.SelectionArea.LoadUnitQueue(null);
        }
        else
        {
            List<UnitController> queueList = new List<UnitController>();

            List<UnitController> unitsThatCanAttack = FindUnitsThatCanAttack();
            UnitController curSelection = _gameController.SelectedUnit;
            foreach (UnitController unit in unitsThatCanAttack)
            {
                // The queue holds attack-ready units other than the one already selected and the
                // current attacker. For example, with A, B and C ready and A selected, the queue
                // shows B and C.
                if (unit != curSelection &&
                   unit != _attackAttacker &&
                    !_unitsOrdered.Contains(unit))
                {
                    queueList.Add(unit);
                }
            }

            _gameUI.SelectionArea.LoadUnitQueue(queueList);
        }
    }

    //---------------------------------------------------------------------------
    public override void EndPhase()
    {
        base.EndPhase();

        // The queue is cleared so the next phase does not inherit attack entries.
        _gameUI.SelectionArea.LoadUnitQueue(null);
        // The hide runs on the persistent object, so the coroutine is not tied to this phase
        // component's lifetime.
        PersistentGameObject.Instance.StartCoroutine(_gameUI.CombatArea.CoroutineHideResults());

        return;
    }

    //---------------------------------------------------------------------------
    public static bool AreEnemyUnits(UnitController attackingUnit, UnitController defendingUnit)
    {
        // A missing unit on either side is never treated as an enemy.
        if (attackingUnit == null || defendingUnit == null)
        {
            return false;
        }

        // Only PlayerID is compared, so any two different owners count as enemies.
        return (attackingUnit.UnitData.PlayerID != defendingUnit.UnitData.PlayerID);
    }

    //---------------------------------------------------------------------------
    protected override void UnregisterEvents()
    {
        // The handler is removed before base teardown, mirroring RegisterEvents, which adds it
        // after base setup.
        _gameUI.SelectionArea.ActiveUnitQueue.UnitSelected -= OnUnitQueueSelection;
        base.UnregisterEvents();
    }

    //---------------------------------------------------------------------------
    protected override void RegisterEvents()
    {
        base.RegisterEvents();

        _gameUI.SelectionArea.ActiveUnitQueue.UnitSelected += OnUnitQueueSelection;
    }

    //---------------------------------------------------------------------------
    protected override void OnCommit()
    {
        base.OnCommit();
        // The network is told the phase is done before the transition is chosen.
        SendNetPhaseDone();

        // Mobility follows only if the current player has a living unit with HasMobility;
        // otherwise the turn ends.
        if (HasUnitsThatTriggerMobility())
        {
            GameController.Instance.TransitionToPhase<PhaseMobility>();
        }
        else
        {
            GameController.Instance.TransitionToPhase<PhaseEndTurn>();
        }
    }

    /*---------------------------------------------------------------------------
     * NetPhaseDone() - Fires in response to NetMessagePhaseAdvance
     * This is the corollary call in response to when the network event is received
     * and calls commit to advance the game
     */
    protected override void NetPhaseDone()
    {
        OnCommit();
    }

    //---------------------------------------------------------------------------
    protected override void OnPhaseAdvanceTapped()
    {
        base.OnPhaseAdvanceTapped();

        // Advance taps do nothing while input is off, for example during combat, which disables
        // input when an attack is confirmed. They also do nothing while the local player is
        // casting a lore card.
        if (!InteractionManager.Instance.GetInputEnabled() ||
            GameController.Instance.LocalPlayer.IsCastingLoreCard)
        {
            return;
        }

        // If the phase is complete, commit; otherwise ask the player to confirm skipping.
        if (Mathf.Approximately(GetPhaseProgressPercent(), 1))
        {
            // Full progress means no unit outside _unitsOrdered can still reach a target, so
            // committing needs no warning.
            OnCommit();
        }
        else
        {
            ShowSkipWarning();
        }
    }

    //---------------------------------------------------------------------------
    private void OnSkipConfirmed()
    {
        HideSkipWarning();

        // When mobility units exist, skipping commits straight away.
        if (HasUnitsThatTriggerMobility())
        {
            OnCommit();
        }
        else
        {
            // Otherwise every activated unit is marked done. That drops them from the can-attack
            // count, and when the count empties the progress reads 1, so the next advance tap
            // commits without the warning.
            IEnumerable<UnitController> unitsToActivate = _gameController.CurrentPlayer.GetActivatedUnits();
            if (unitsToActivate != null)
            {
                foreach (UnitController unit in unitsToActivate)
                {
                    FENVIBEXTools.AddUniqueItem(_unitsOrdered, unit);
                }
            }

            // Reselecting the current unit redraws it as disabled now that it is in _unitsOrdered.
            OnSelectedUnit(_gameController.SelectedUnit);
            // With no mobility units this call refreshes the bar and queue but does not commit.
            UpdatePhaseProgress();
        }
    }

    //---------------------------------------------------------------------------
    private void OnSkipCancelled()
    {
        HideSkipWarning();
    }

    //---------------------------------------------------------------------------
    protected virtual void ShowSkipWarning()
    {
        _gameUI.PhaseArea.ShowSkipWarning(Localization.Get("UI_SkipCombat"));

        // Unsubscribing before subscribing means a warning shown twice still calls each handler
        // only once per confirm or cancel.
        _gameUI.PhaseArea.SkipConfirmed -= OnSkipConfirmed;
        _gameUI.PhaseArea.SkipCancelled -= OnSkipCancelled;

        _gameUI.PhaseArea.SkipConfirmed += OnSkipConfirmed;
        _gameUI.PhaseArea.SkipCancelled += OnSkipCancelled;
    }

    //---------------------------------------------------------------------------
    private void HideSkipWarning()
    {
        _gameUI.PhaseArea.HideSkipWarning();

        // Both handlers are detached on hide, so a closed warning no longer routes choices into
        // this phase.
        _gameUI.PhaseArea.SkipConfirmed -= OnSkipConfirmed;
        _gameUI.PhaseArea.SkipCancelled -= OnSkipCancelled;
    }

    //---------------------------------------------------------------------------
    protected override void OnSelectedHex(HexController sourceHex)
    {
        // The button sound plays here and again in OnSelectedUnit when the hex holds a unit.
        AudioController.Play(SoundHookID.UI_Button);

        // A hex with a unit is handled as a unit tap; an empty hex clears the attack choice and
        // falls back to base hex handling.
        if (sourceHex.Data.CurrentUnit != null)
        {
            OnSelectedUnit(sourceHex.Data.CurrentUnit);
        }
        else
        {
            OnSelectNothing();
            base.OnSelectedHex(sourceHex);
        }

        return;
    }

    //---------------------------------------------------------------------------
    protected override void OnSelectedUnit(UnitController selectedUnit)
    {
        base.OnSelectedUnit(selectedUnit);
        AudioController.Play(SoundHookID.UI_Button);

        // On an enemy's turn a tap only selects the unit for viewing and builds no attack state.
        if (_gameController.CurrentPlayer.IsEnemyToLocalPlayer)
        {
            _gameController.SelectUnit(selectedUnit);
            return;
        }

        // With no attacker chosen the tap starts a fresh selection; once an attacker exists,
        // SelectingOtherUnit decides between switching, choosing a defender and confirming.
        if (_attackAttacker == null)
        {
            SelectingNewUnit(selectedUnit, true);
        }
        else
        {
            SelectingOtherUnit(selectedUnit);
        }
    }

    //---------------------------------------------------------------------------
    protected override void OnSelectNothing()
    {
        base.OnSelectNothing();

        // Unselect the currently selected unit
        _gameController.DeselectCurrentUnit(true);

        // On an enemy's turn only the controller selection is cleared; the attack fields and
        // highlights are left alone.
        if (_gameController.CurrentPlayer.IsEnemyToLocalPlayer)
        {
            return;
        }

        // Clearing both fields returns the next tap to the fresh-selection path in OnSelectedUnit.
        _attackAttacker = null;
        _attackDefender = null;
        HexBoard.HideDestinationHex();

        // Show that other units CAN ATTACK and are activated.
        ShowUnitsThatCanAttack();
        // Refreshes the queue after clearing, so the queue can offer the unit that was selected.
        UpdateUnitQueue();

    }

    //---------------------------------------------------------------------------
    private void SelectingNewUnit(UnitController selectedUnit, bool showNoTargets)
    {
        // A failed controller selection or a null unit drops the whole attack choice.
        if (!_gameController.SelectUnit(selectedUnit) || selectedUnit == null)
        {
            OnSelectNothing();
            return;
        }

        // Old markers and highlights are cleared first; the Activated highlights then go under the
        // selection-specific ones set below.
        HexBoard.HideDestinationHex();
        HexBoard.ClearHighlights();

        //Show that other units CAN ATTACK and are activated.
        UpdateActivatedHexHighlights();

        UnitData potentialAttacker = selectedUnit.UnitData;
        // A unit without data, unable to attack or already ordered becomes no attacker. Its hex
        // shows Disabled, and the method returns before targets are searched.
        if (potentialAttacker == null ||
            !selectedUnit.CanAttack() ||
            _unitsOrdered.Contains(selectedUnit))
        {
            _attackAttacker = null;
            HexBoard.SetHighlight(selectedUnit.CurrentHex, HexBoard.HexHighlightType.Disabled);

            if (potentialAttacker != null)
            {
                // The hex is still selected so the disabled unit can be inspected.
                HexBoard.SelectHex(selectedUnit.CurrentHex);
            }

            UpdateUnitQueue();
            return;
        }

        // The result cannot be null here, because SelectUnit succeeded for a non-null unit whose
        // CurrentHex is passed on.
        HashSet<HexController> attackableHexes = FindAttackableHexes(selectedUnit);
        if (attackableHexes.Count > 0)
        {
            // Highlight Attackable Hexes
            HexBoard.SetHighlights(attackableHexes, HexBoard.HexHighlightType.Attack);

            // The attacker is stored only when targets exist, so a later enemy tap is weighed
            // against this unit.
            _attackAttacker = selectedUnit;

            // Update potential defenders based on highlighted sources
            _potentialDefenders.Clear();
            foreach (HexController attackableHex in attackableHexes)
            {
                // Attackable hexes already hold units the win condition allows; this adds the
                // different-owner check before a unit can be picked as defender.
                if ((attackableHex.Data.CurrentUnit != null) &&
                    (AreEnemyUnits(selectedUnit, attackableHex.Data.CurrentUnit)))
                {
                    _potentialDefenders.Add(attackableHex.Data.CurrentUnit);
                }
            }
        }
        else
        {
            // RefreshTargets passes false, so redrawing after a board change does not replay the
            // no-targets effect.
            if (showNoTargets)
            {
                EffectFactory.Create(
                    EffectType.NoTargets,
                    selectedUnit.transform.position);
            }

            // A unit with no targets is not kept as attacker, so the next tap starts a fresh
            // selection.
            _attackAttacker = null;
            HexBoard.SetHighlight(selectedUnit.CurrentHex, HexBoard.HexHighlightType.Disabled);
        }

        // Any earlier defender choice is dropped, so a new attacker needs two taps on a defender
        // again.
        _attackDefender = null;

        UpdateUnitQueue();
        // The Activated highlight is applied again last, over what this method drew.
        ShowUnitsThatCanAttack();
    }

    //------------------------------------
    private void UpdateActivatedHexHighlights()
    {
        // Marks every attack-ready unit Activated, like ShowUnitsThatCanAttack but without its
        // check for a non-null Activation.
        List<UnitController> unitsThatCanAttack = FindUnitsThatCanAttack();
        foreach (UnitController unit in unitsThatCanAttack)
        {
            HexBoard.SetHighlight(unit.CurrentHex, HexBoard.HexHighlightType.Activated);
        }
    }

    //------------------------------------
    private void PendingAttackForfeit(UnitController selectedUnit)
    {
        bool hasValidTargets = false;
        // Targets count only when the unit can attack and the last selection left at least one
        // potential defender.
        if (selectedUnit.CanAttack())
            hasValidTargets = (_potentialDefenders.Count > 0);

        if (hasValidTargets && !_unitsOrdered.Contains(selectedUnit))
        {
            // The marker goes on the unit's own hex, not on a defender's hex.
            HexBoard.ShowDestinationHex(selectedUnit.CurrentHex, HexDestination.DestinationType.Attack);
        }
    }

    //------------------------------------
    private void SelectingOtherUnit(UnitController selectedUnit)
    {
        // Selecting one of your units, start a new chain of selection
        if (selectedUnit.UnitData.PlayerID == _gameController.CurrentPlayer.Data.ID)
        {
            // A tap on one of the current player's own units always restarts selection from that
            // unit.
            SelectingNewUnit(selectedUnit, true);
        }
        else
        {
            // Both checks log an error and return, leaving the attack state untouched.
            UnitController sourceUnit = _gameController.SelectedUnit;
            if (sourceUnit == null)
            {
                DebugBehaviour.LogError("No Unit Currently Selected");
                return;
            }

            HexController sourceHex = selectedUnit.CurrentHex;
            if (sourceHex == null)
            {
                DebugBehaviour.LogError("Unit's current hex is null.");
                return;
            }

            // A second tap on the chosen defender confirms the attack.
            if (_attackDefender == selectedUnit)
            {
                // The selection panel and marker are cleared, and progress is refreshed before
                // input locks.
                _gameUI.SelectionArea.LoadUnitSelection(null);
                HexBoard.HideDestinationHex();
                UpdatePhaseProgress();

                // Input stays off until the combat sequence re-enables it near its end.
                InteractionManager.Instance.SetInputEnabled(false);
                // The flag is raised before the message goes out, so the sequence's handshake wait
                // sees it set.
                IsWaitingForHandshake = true;
                // The network message carries the two units' UIDs, not the controllers.
                NetworkMessageController.SendMessage(new NetMessageAttack(_attackAttacker.UID, _attackDefender.UID));
                StartCoroutine(CoroutineCombatSequence(_attackAttacker, _attackDefender));
            }
            else if (_attackAttacker.CanAttack() &&
                     _potentialDefenders.Contains(selectedUnit))
            {
                // The attacker is kept out of _unitsOrdered so it still counts as able to attack
                // while the defender is pending.
                _unitsOrdered.Remove(_attackAttacker);
                SetDefender(selectedUnit);
            }
            else
            {
                // Any other enemy clears the attack choice. The tap is then replayed as a fresh
                // first selection of that enemy unit.
                _attackDefender = null;
                _attackAttacker = null;
                _gameController.DeselectCurrentUnit(true);
                OnSelectedUnit(selectedUnit);
            }
        }
    }

    //---------------------------------------------------------------------------
    private void AddUnitOrdered(UnitController touchedUnit)
    {
        // Prevents duplicates, so the list behaves as a set.
        if (_unitsOrdered.Contains(touchedUnit))
        {
            return;
        }

        _unitsOrdered.Add(touchedUnit);
    }

    //---------------------------------------------------------------------------
    private void FocusAndSelectNextAttackableUnit(UnitController curSelection)
    {
        UnitController nextReadyUnit = null;

        // Keep the current selection if it can still attack.
        if (curSelection != null &&
            curSelection.CanAttack() &&
            FindAttackableHexes(curSelection).Count > 0 &&
            !_unitsOrdered.Contains(curSelection))
        {
            // The current unit stays chosen only if it can attack, has at least one attackable hex
            // and is not in _unitsOrdered.
            nextReadyUnit = curSelection;
        }

        //Otherwise iterate the units and find one that can still attack
        if (nextReadyUnit == null)
        {
            // The scan passes null, so it reads the camera-sorted activated units from the front.
            nextReadyUnit = FindNextUnitNotAttacked(null);
        }

        //if the current unit and the next unit are both null there are no more units 
        //can call for next phase.
        if (nextReadyUnit == null)
        {
            // With no candidate at all, selection is cleared and the highlights and queue reflect
            // that nothing is left.
            OnSelectNothing();
            return;
        }

        // The camera pans to the unit with a 0.6 argument, then the unit is selected; it has
        // targets by construction, so the no-targets effect does not appear.
        CameraController.Instance.AnimateFocusWorldPositionTo(nextReadyUnit.transform.position, 0.6f);
        SelectingNewUnit(nextReadyUnit, true);
    }

    //---------------------------------------------------------------------------
    private void SetDefender(UnitController newDefender)
    {
        _attackDefender = newDefender;
        // The dice preview reads both _attackAttacker and _attackDefender, so both must be set
        // before this call.
        UpdateUIForPotentialCombat();

        if (newDefender != null)
        {
            // The attack marker moves to the defender's hex to invite the confirming second tap.
            HexBoard.ShowDestinationHex(newDefender.CurrentHex, HexDestination.DestinationType.Attack);
        }
    }

    //---------------------------------------------------------------------------
    private void OnUnitQueueSelection(UnitController unitToSelect)
    {
        //Disable Unit selection input during combat
        if (_attackInProgress)
        {
            // Queue taps are dropped while a fight resolves, so the attacker cannot change
            // mid-combat.
            return;
        }

        SelectingNewUnit(unitToSelect, true);
        // The camera focuses after selection, using the default animation time.
        CameraController.Instance.AnimateFocusWorldPositionTo(unitToSelect.transform.position);
    }

    //---------------------------------------------------------------------------
    private UnitController FindNextUnitNotAttacked(UnitController selectedUnit)
    {
        int startingIndex = 0;

        List<UnitController> activatedUnits = new List<UnitController>();
        // The activated units are copied into a fresh list so the sort does not reorder the
        // player's own collection.
        activatedUnits.AddRangeSafe(_gameController.CurrentPlayer.GetActivatedUnits());
        // The list is sorted with UnitController.SortListBasedOnCamera, so the unit picked depends
        // on the camera's view.
        activatedUnits.Sort(UnitController.SortListBasedOnCamera());

        //if the selected unit is an activated unit find it so we can start with the unit after it.
        if (activatedUnits.Contains(selectedUnit))
        {
            startingIndex = activatedUnits.IndexOf(selectedUnit) + 1;
        }

        //Then iterate the units in the list until you find one that has not been spent.
        UnitController nextReadyUnit = null;
        // The loop reads activatedUnits[i] and returns the first unit that can attack, has a
        // target hex and is not ordered. It returns null when none qualifies.
        for (int i = 0; i < activatedUnits.Count; ++i)
        {
            //if starting index outside the indexes (full list then the starting index should be the first item)
            if (startingIndex >= activatedUnits.Count)
            {
                startingIndex -= activatedUnits.Count;
            }
            nextReadyUnit = activatedUnits[i];
            if (nextReadyUnit != null &&
               nextReadyUnit.CanAttack() &&
               FindAttackableHexes(nextReadyUnit).Count > 0 &&
               !_unitsOrdered.Contains(nextReadyUnit))
            {
                return nextReadyUnit;
            }

            startingIndex++;
        }
        return null;
    }

    //---------------------------------------------------------------------------
    private void UpdateUIForPotentialCombat()
    {
        // Dice each side would roll. For example, an attacker with a max combat value of 3 against
        // a defender that cannot counter shows 3 against 0.
        int attackVal = GetNumberOfDiceToRoll(_attackAttacker, _attackDefender);
        int defendVal = 0;
        // The defender's dice are shown only when a counterattack is possible; otherwise its
        // preview is 0.
        if (CombatLogic.CanDefenderCounterAttack(_attackAttacker, _attackDefender))
        {
            defendVal = GetNumberOfDiceToRoll(_attackDefender, _attackAttacker);
        }

        // Set values for the attacker
        _gameUI.SelectionArea.SetAttackerValue(_attackAttacker.UnitData.CombatValue, attackVal);
        _gameUI.SelectionArea.SetDefenderCombatValue(_attackDefender.transform.position, _attackDefender.UnitData.CombatValue, defendVal);
    }

    //---------------------------------------------------------------------------
    static private bool CanAttackUnit(UnitController attacker, UnitController defender)
    {
        if (attacker == null || defender == null)
        {
            return false;
        }

        // Whether a unit may be attacked is decided by the win condition of the attacker's owner,
        // not by this phase.
        WinConditionBase winCondition = GameController.Instance.CurrentMission.GetWinConditionForPlayerID(attacker.UnitData.PlayerID);
        return winCondition.CanUnitAttackDefender(attacker, defender);
    }

    //-------------------------------------
    static public void AddAttackableHexes(UnitController attacker, HexController sourceHex, ICollection<HexController> setHexes)
    {
        if (attacker == null || sourceHex == null)
        {
            return;
        }

        // Callers pass their own collection to receive the hexes.
        if (setHexes == null)
        {
            setHexes = new HashSet<HexController>();
        }

        // The range is recomputed on each call from a CombatResults that holds only the attacker.
        int attackRange = attacker.GetAttackRange(new CombatResults(attacker));

        HexBoard.AddNeighborHexes
            (sourceHex, attackRange, setHexes,
            (hex) =>
            {
                HexData hexData = hex.Data;
                // A hex qualifies only if it holds a unit that the attacker's win condition allows
                // it to attack.
                if (hexData == null || hexData.CurrentUnit == null ||
                !CanAttackUnit(attacker, hexData.CurrentUnit))
                {
                    return false;
                }

                // Ranged attackers also need an unblocked line of sight. This overload passes no
                // ignore flags and has no exception for the attacker's own hex.
                if (attacker.UnitData.IsRanged && LOSManager.Instance.IsLOSBlocked(sourceHex, hex))
                {
                    return false;
                }

                return true;
            });
    }

    //-------------------------------------
    static public HashSet<HexController> FindAttackableHexes(UnitController attacker, HexController sourceHex)
    {
        // Returns null for a missing attacker or hex. Callers that read Count need a non-null
        // attacker on a board hex.
        if (attacker == null || sourceHex == null)
        {
            return null;
        }

        // The out parameter replaces this list on each blocked check; the list then holds that
        // check's blocking hexes.
        List<HexController> blockingHexes = new List<HexController>();
        int attackRange = attacker.GetAttackRange(new CombatResults(attacker));

        //	Get the attack range of the unit (should be 1 or 2)
        return
            HexBoard.GetNeighborHexes
            (sourceHex, attackRange,
            (hex) =>
            {
                HexData hexData = hex.Data;

                if (hexData == null || hexData.CurrentUnit == null ||
                    !CanAttackUnit(attacker, hexData.CurrentUnit))
                {
                    return false;
                }

                // Line of sight uses the attacker's own ignore flags.
                if (attacker.UnitData.IsRanged &&
                    LOSManager.Instance.IsLOSBlocked(sourceHex, hex, attacker.LineOfSightIgnoreFlags, out blockingHexes))
                {
                    //Allow an attacker to attack a unit if he is the only one blocking line of sight
                    if (blockingHexes.Count == 1 && blockingHexes.Contains(attacker.CurrentHex))
                    {
                        // A single blocker that is the attacker's own hex does not block. For
                        // example, blockers of just the attacker's hex allow the shot, but that
                        // hex plus one other refuse it.
                        return true;
                    }

                    return false;
                }

                return true;
            });
    }

    //-------------------------------------
    static public HashSet<HexController> FindAttackableHexes(UnitController attacker)
    {
        // Uses the unit's current hex, so the attacker must not be null.
        return FindAttackableHexes(attacker, attacker.CurrentHex);
    }

    //---------------------------------------------------------------------------
    public IEnumerator CoroutineCombatSequence(UnitController attacker, UnitController defender)
    {
        // Nothing is set up and no flag is touched when either unit is missing.
        if (attacker == null || defender == null)
        {
            yield break;
        }

        // If another instance of combat is in progress, 
        // then wait for the combat to complete before we start a new one
        // NOTE: Auto win combat coroutines still hit here.
        while (_attackInProgress)
        {
            // Coroutines run on the main thread, so this frame-by-frame wait is the only guard
            // against two overlapping sequences.
            yield return null;
        }
        _attackInProgress = true;

        // The board is cleared of selection, highlights and markers before the fight.
        HexBoard.SelectHex(null);
        HexBoard.ClearHighlights();

        HexBoard.HideDestinationHex();

        TestFlightSDK.Log(string.Format("Combat Initiated Attacker: {0} Defender: {1}", attacker.UnitData.UnitID, defender.UnitData.UnitID));

        // Face each other before combat starts
        StartCoroutine(defender.UnitView.CoroutineCombatAlignUnit(attacker.transform.position));
        // Both facing turns run in parallel with the camera framing and are not awaited.
        StartCoroutine(attacker.UnitView.CoroutineCombatAlignUnit(defender.transform.position));

        // The defender's starting hex is kept so that a retreat during combat can be detected
        // later for the advance check.
        HexController defenderStartCombatHex = defender.CurrentHex;
        bool advanceAttacker = false;

        yield return StartCoroutine(CameraController.Instance.CoroutineFrameCombat(defender.transform.position, attacker.transform.position));

        // NOTE: in case the game jams up check if this flag is erroneously left as true
        if (NetworkController.IsNetGameConnected)
        {
            // The sequence waits until IsWaitingForHandshake drops or 5 seconds of frame time
            // pass, about 300 frames at 60 fps. It then forces the flag off.
            float elapsedTime = 0;
            NetworkMessageController.SendMessage(new NetMessageCombatHandshake());
            while (IsWaitingForHandshake && elapsedTime < 5.0f)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            IsWaitingForHandshake = false;
        }

        // The CombatBegin window runs before any strike, on a CombatResults that is not used
        // again.
        yield return StartCoroutine(CoroutinePerformModifierTimingWindow(ModifierTiming.CombatBegin, new CombatResults(attacker, defender)));

        bool counterAttackPerformed = false;
        bool skipAttack = false;
        //Special Case for defender out of range check
        ModifierCombatCounterFirst[] defenderCounters = defender.GetModifiersFast<ModifierCombatCounterFirst>(false);

        // Only when the defender has counter-first modifiers do both the strike-first check and
        // the range recheck run.
        if (defenderCounters.Length > 0)
        {
            CombatResults pendingCombat = new CombatResults(attacker, defender);
            for (int i = 0; i < defenderCounters.Length; i++)
            {
                ModifierCombatCounterFirst counterFirstMod = defenderCounters[i];
                // Only the first modifier that reports impact acts. It lets the defender strike
                // first with checkAdvance true, and the break skips the rest.
                if (counterFirstMod.WillHaveImpactOnCombat(pendingCombat))
                {
                    yield return StartCoroutine
                        (counterFirstMod.CoroutinePerform(pendingCombat));

                    yield return StartCoroutine(CoroutineCombat(defender, attacker, true));
                    counterAttackPerformed = true;
                    break;
                }
            }

            // The attacker's reach is rechecked after the defender may have struck or moved. If
            // the defender's hex is no longer attackable, the main strike is skipped.
            HashSet<HexController> attackableHexes = FindAttackableHexes(attacker);

            skipAttack = !attackableHexes.Contains(defender.CurrentHex);
        }

        // The activation is read once and reused for the attack count and the advance flag.
        UnitActivation activation = attacker.Activation;

        // The attacker strikes only if it still can and the range recheck did not skip it.
        if (attacker.CanAttack() && !skipAttack)
        {
            yield return StartCoroutine(CoroutineCombat(attacker, defender, true));
            activation.AttackedDuringCombatPhase = true;
            // With one attack remaining this reaches 0. Together with AttackedDuringCombatPhase,
            // that moves the unit into FindUnitsThatHaveAttacked.
            activation.AttacksRemaining--;
        }

        // The regular counter is skipped when the defender already struck first, so a defender
        // counters at most once.
        if (!counterAttackPerformed)
        {
            yield return StartCoroutine(CoroutinePerformModifierTimingWindow(ModifierTiming.PreCounterAttack, new CombatResults(attacker, defender)));

            if (CombatLogic.CanDefenderCounterAttack(attacker, defender))
            {
                // The counterattack passes checkAdvance false.
                yield return StartCoroutine(CoroutineCombat(defender, attacker, false));
            }
        }

        // Resolve units that are lost
        if (attacker != null)
        {
            // Dead units are hidden in parallel; the sequence does not wait here.
            StartCoroutine(attacker.UnitView.CoroutineHideDeadUnits());
        }
        if (defender != null)
        {
            StartCoroutine(defender.UnitView.CoroutineHideDeadUnits());
        }

        // Advance Check
        if (attacker != null)
        {
            // The attacker may advance when the defender is gone, dead, or no longer on its
            // starting hex, for example after retreating. It may not if it already advanced during
            // this combat.
            if (defender == null || defender.UnitData.IsDead || defenderStartCombatHex != defender.CurrentHex)
            {
                //Ignore advance if at some point during combat 
                //the attacking unit has advanced.
                if (!activation.AdvancedDuringCombat)
                {
                    advanceAttacker = true;
                }
            }
        }

        if (defender != null)
        {
            if (defender.UnitData.IsDead)
            {
                // Killing the defender is credited to the attacker's activation only while the
                // attacker is activated.
                if (attacker.IsActivated)
                {
                    attacker.Activation.KilledEnemyDuringCombat = true;
                }
                defender.Kill();
                // One frame passes after the kill before the advance decision runs.
                yield return null;
            }
        }

        if (attacker != null)
        {
            if (!attacker.UnitData.IsDead)
            {
                if (advanceAttacker)
                {
                    //If the attacker got retreat flag and after combat event queue if attacker hasn't 
                    //advanced then ask player if they would like to attacker to advance.
                    activation.AdvancedDuringCombat = true;
                    // The flag is set before the decision, so a second advance cannot be offered
                    // in the same combat.
                    yield return StartCoroutine(CoroutineAdvanceDecision(attacker, defenderStartCombatHex));
                }
            }
        }

        // The CombatDone window runs before the attack choice is cleared and before the attacker's
        // own death is applied.
        yield return StartCoroutine(CoroutinePerformModifierTimingWindow(ModifierTiming.CombatDone, new CombatResults(attacker, defender)));

        _attackAttacker = null;
        _attackDefender = null;

        // Resolve units that are lost
        if (attacker.UnitData.IsDead)
        {
            // When the attacker died, a surviving activated defender gets the kill credit.
            if (defender != null)
            {
                if (!defender.UnitData.IsDead)
                {
                    if (defender.IsActivated)
                    {
                        defender.Activation.KilledEnemyDuringCombat = true;
                    }
                }
            }
            attacker.Kill();
            yield return null;
        }

        yield return null;

        // Reform the unit if alive
        // first attacker incase the defender advanced into the attackers Hex
        // so we don't squash his position on the formation.
        if ((attacker != null) && !attacker.UnitData.IsDead)
        {
            yield return StartCoroutine(attacker.UnitView.CoroutineOrganizeFormation());
        }
        // Reform the unit if alive
        if ((defender != null) && !defender.UnitData.IsDead)
        {
            yield return StartCoroutine(defender.UnitView.CoroutineOrganizeFormation());
        }

        // Re-enable input for human players once combat is over
        InteractionManager.Instance.SetInputEnabled(!_gameController.CurrentPlayer.IsAI);

        // If winner but game still in progress
        // then select the new next unit
        if (!_gameController.IsGameOver)
        {
            // The finished attacker is deselected before the next unit is sought.
            _gameController.DeselectCurrentUnit(true);
            if (_gameController.CurrentPlayer == _gameController.LocalPlayer)
            {
                // Only the local player's turn moves on automatically to the next unit able to
                // attack.
                FocusAndSelectNextAttackableUnit(attacker);
                UpdatePhaseProgress();
            }

            // AI Next Unit
            if (_gameController.CurrentPlayer.IsAI)
            {
                // The AI recalculates its goals after each fight; its attack loop then picks the
                // next target.
                _gameController.CurrentMission.CalculateGoals();
            }
        }

        // Cleared only after the follow-up selection, so queue taps and any waiting sequence
        // resume from here.
        _attackInProgress = false;

        // sync player here if in network game
        if (_gameController.CurrentPlayer.IsLocalPlayer && NetworkController.IsNetGameConnected)
        {
            // The current player is synced again after each fight in a connected game.
            NetworkMessageController.SendMessage(new NetMessageSyncPlayer(true));
        }
    }

    //---------------------------------------------------------------------------
    private IEnumerator CoroutineTryPerformAttackAnimation(CombatResults combat)
    {
        // The swing animation plays once per CombatResults. The first face group revealed triggers
        // it, and later groups skip it.
        if (combat.CombatAnimationDisplayed)
        {
            yield break;
        }

        yield return StartCoroutine
            (CoroutinePerformAttackAnimation(combat.Attacker, combat.Defender.transform.position));
        combat.CombatAnimationDisplayed = true;
    }

    //---------------------------------------------------------------------------
    public static IEnumerator CoroutinePerformAttackAnimation(UnitController attacker, Vector3 attackTarget)
    {
        // Captured by the completion delegate below and polled each frame until the view reports
        // the attack finished.
        bool waitFlag = true;

        // If the attacker has a valid UnitSounds component, play the appropriate sound
        if (attacker.UnitSounds != null)
        {
            // One unit type uses its ranged sound hook when ranged; every other attacker uses
            // HookAttack.
            if (attacker.UnitData.UnitID == UnitData.UnitType.Uthuk_BloodSister && attacker.UnitData.IsRanged)
            {
                if(attacker.UnitData.IsRanged)
                {
                    AudioController.Play(attacker.UnitSounds.HookAttackRanged);
                }                
            }
            else
            {
                AudioController.Play(attacker.UnitSounds.HookAttack);
            }
        }

        attacker.UnitView.Attack(attackTarget, delegate { waitFlag = false; });
        while (waitFlag)
        {
            yield return null;
        }
    }

    //---------------------------------------------------------------------------
    //  The attacker: The unit initiating the combat
    //  The defender: The unit being attacked
    //  First: The attacker attacking the defender, then potentially
    //  counter attack if not defended during combat
    //  Second: The defender attacking the attacker (defenders
    //  are never allowed to counter counter attack)
    //  (if the first attacker is dead, there would be no reason to 
    //  process the second battle because the attacker won't exist)
    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
    // Combat between one attacker and one defender
    private IEnumerator CoroutineCombat(UnitController attacker, UnitController defender, bool checkAdvance)
    {
        // Logs and stops without touching either unit if one is missing.
        if (attacker == null || defender == null)
        {
            DebugBehaviour.Log("Can't initiate attack attacker or defender is null");
            yield break;
        }

        // Initialize Combat
        attacker.BeginUnitAttack(defender);
        // Both units enter attack state before dice are counted.
        defender.BeginUnitAttack(attacker);

        // A count of zero only logs a warning; the exchange still runs, with at most
        // modifier-added dice.
        int numberOfDiceToRoll = GetNumberOfDiceToRoll(attacker, defender);
        if (numberOfDiceToRoll == 0)
        {
            DebugBehaviour.LogWarning(
                "Combat + Modifiers result in 0 attack dice.");
        }

        GameUICombatResults combatUI = _gameUI.CombatArea;
        CombatResults combat = new CombatResults(attacker, defender);

        // One blank die is added per count before the modifier dice.
        combat.AddBlankDice(numberOfDiceToRoll);

        // Need to add modifiers BEFORE we initialize the combat UI
        AddModifierResultsToRoll(combat);
        // Start Windows
        yield return StartCoroutine(CoroutinePerformModifierTimingWindow(ModifierTiming.PreRoll, combat));

        // Show Local Combat UI
        combatUI.Initialize(combat);
        // Show Local Combat UI
        yield return StartCoroutine(combatUI.CoroutineAnimateShowEmptyResults(combat));

        // Roll The Dice
        combat.RollUnrolledDice();
        // The dice are sorted before the UI receives the rolled models.
        combat.Sort();
        combatUI.SetRolledDieModels(combat);

        // Start Windows
        yield return StartCoroutine(CoroutinePerformModifierTimingWindow(ModifierTiming.PreDamage, combat));

        // -----------------------------
        // --- HIT - DO damage
        // -----------------------------
        List<CombatDie> diceToDisplay = combat.GetDiceWithFace(DieResult.Hit);
        // Faces resolve in a fixed order: hits first, then morale, lore and misses, each with its
        // own modifier windows.
        if (diceToDisplay.Count > 0)
        {
            // Show Hit
            yield return StartCoroutine(combatUI.CoroutineAnimateRevealResults(diceToDisplay));

            // Show Attacker/Defender Animation safely first time
            yield return StartCoroutine(CoroutineTryPerformAttackAnimation(combat));

            // The current face is recorded so that damage logic and modifiers know which result is
            // being applied.
            combat.DieResultProcessing = DieResult.Hit;
            yield return StartCoroutine
                (DamageLogic.CoroutineCombatDamageSequence
                (DetermineDamageDealt(combat), combat));

            // Pretty print
            yield return new WaitForSeconds(0.4f);
        }

        // Start Windows
        yield return StartCoroutine(CoroutinePerformModifierTimingWindow(ModifierTiming.PostDamage, combat));

        yield return StartCoroutine(CoroutinePerformModifierTimingWindow(ModifierTiming.PreRetreat, combat));

        // -----------------------------
        // --- MORALE - Retreat
        // -----------------------------
        diceToDisplay = combat.GetDiceWithFace(DieResult.Morale);
        // Morale is skipped when the hits already killed the defender.
        if (diceToDisplay.Count > 0 && !combat.Defender.UnitData.IsDead)
        {
            // Show Morale
            yield return StartCoroutine(combatUI.CoroutineAnimateRevealResults(diceToDisplay));

            // Show Attacker/Defender Animation safely first time
            yield return StartCoroutine(CoroutineTryPerformAttackAnimation(combat));

            yield return StartCoroutine(CoroutinePerformRetreat(combat));
        }

        // End Windows
        yield return StartCoroutine(CoroutinePerformModifierTimingWindow(ModifierTiming.PostRetreat, combat));


        // Start Window
        yield return StartCoroutine(CoroutinePerformModifierTimingWindow(ModifierTiming.PreLore, combat));
        // -----------------------------
        // --- LORE - Add Lore
        {
            diceToDisplay = combat.GetDiceWithFace(DieResult.Lore);
            if (diceToDisplay.Count > 0)
            {
                // Show Lore
                yield return StartCoroutine(combatUI.CoroutineAnimateRevealResults(diceToDisplay));

                // Show Attacker/Defender Animation safely first time
                yield return StartCoroutine(CoroutineTryPerformAttackAnimation(combat));

                // Lore goes to the owner of the unit striking in this exchange, which is the
                // original defender's owner during a counterattack.
                yield return StartCoroutine(CoroutinePerformLore(combat, _gameController.GetPlayerForID(attacker.UnitData.PlayerID), combatUI));
            }
        }
        // End Window
        yield return StartCoroutine(CoroutinePerformModifierTimingWindow(ModifierTiming.PostLore, combat));
        // -----------------------------
        // ----- MISS - Actual miss, this is the leftover dice

        diceToDisplay = combat.GetDiceWithFace(DieResult.Miss);
        if (diceToDisplay.Count > 0)
        {
            // The Miss window runs only when misses exist, and before they are revealed.
            yield return StartCoroutine(CoroutinePerformModifierTimingWindow(ModifierTiming.Miss, combat));
            // Show Miss
            yield return StartCoroutine(combatUI.CoroutineAnimateRevealResults(diceToDisplay));
            yield return StartCoroutine(CoroutineTryPerformAttackAnimation(combat));
        }

        // intentional empty space to allow combat to read
        yield return new WaitForSeconds(1.5f);

        // Hide Local Combat Results
        yield return StartCoroutine(combatUI.CoroutineHideResults());

        // make sure the defender is through moving
        while (combat.Defender.IsMoving || combat.Attacker.IsMoving 
            || combat.Attacker.UnitView.IsRemovingUnit || combat.Defender.UnitView.IsRemovingUnit)
        {
            // The wait continues until both units stop moving and neither view is removing units;
            // only then does the exchange end.
            yield return null;
        }

        // Both units leave combat state and the combat UI is switched off.
        combat.Defender.UnitEndedCombat();
        combat.Attacker.UnitEndedCombat();
        combatUI.Deactivate();
    }

    //---------------------------------------------------------
    public static List<ModifierCombatBase> GetModifiersForTiming(ModifierTiming timingToUse, CombatResults combat)
    {
        // Returns null for a null combat or the Invalid timing.
        if (combat == null || timingToUse == ModifierTiming.Invalid)
        {
            // A null result here would break the foreach in CoroutinePerformModifierTimingWindow,
            // so callers pass a real timing.
            return null;
        }

        HashSet <ModifierCombatBase> unitModifiers = null;
        List<ModifierCombatBase> modifiers = new List<ModifierCombatBase>();

        // Add attacker modifiers
        if (combat.Attacker != null && !combat.Attacker.UnitData.IsDead)
        {
            // The attacker contributes offensive modifiers that match the timing and report
            // impact, but only while it is alive.
            unitModifiers = combat.Attacker.GetModifiers<ModifierCombatBase>(false);
            foreach (ModifierCombatBase modifier in unitModifiers)
            {
                if (modifier.Timing == timingToUse && modifier.IsOffensive() && modifier.WillHaveImpactOnCombat(combat))
                {
                    modifiers.Add(modifier);
                }
            }
        }
        // Add defender modifiers
        if (combat.Defender != null && !combat.Defender.UnitData.IsDead)
        {
            // The defender contributes defensive modifiers under the same rules. They are added
            // after the attacker's, so attacker effects perform first.
            unitModifiers = combat.Defender.GetModifiers<ModifierCombatBase>(false);
            foreach (ModifierCombatBase modifier in unitModifiers)
            {
                if (modifier.Timing == timingToUse && modifier.IsDefensive() && modifier.WillHaveImpactOnCombat(combat))
                {
                    modifiers.Add(modifier);
                }
            }
        }
        return modifiers;
    }

    //---------------------------------------------------------
    public static IEnumerator CoroutinePerformModifierTimingWindow(ModifierTiming timingToUse, CombatResults combat)
    {
        if (combat == null)
        {
            yield break;
        }
        // Get the current phase to put stuff on.
        PhaseAttack curPhase = GameController.Instance.CurrentPhase as PhaseAttack;
        // The window does nothing unless the current phase is a PhaseAttack.
        if (curPhase == null)
        {
            yield break;
        }
        // The timing is stored on the combat so that modifiers can read which window is running.
        combat.CurrentModifierTiming = timingToUse;

        List<ModifierCombatBase> modifiersToDisplay = GetModifiersForTiming(timingToUse, combat);

        // Modifiers run one after another on the persistent object, each finishing before the next
        // starts.
        foreach (ModifierCombatBase toDisplay in modifiersToDisplay)
        {
            yield return PersistentGameObject.Instance.StartCoroutine(toDisplay.CoroutinePerform(combat));
        }

        if (!combat.CombatEnded)
        {
            // The first window after a death ends the combat. It updates the remaining dice from
            // the index of pips already used, so the UI shows the end-of-combat results, but only
            // when dice exist.
            if (combat.Attacker.UnitData.IsDead ||
                   combat.Defender.UnitData.IsDead)
            {
                if (combat.Dice.Count > 0)
                {
                    GameUICombatResults combatUI = GameUIManager.Instance.CombatArea;
                    combat.CombatEnded = true;
                    int indexToStart = combatUI.GetNumberUsedDiePips();
                    combat.UpdateResultsForEndCombat(indexToStart);
                    combatUI.SetRolledDieModels(combat);
                }
            }
        }
        yield break;
    }

    //---------------------------------------------------------------------------
    private static IEnumerator CoroutinePerformRetreat(CombatResults combat)
    {
        List<CombatDie> retreats = combat.GetDiceWithFace(DieResult.Morale);
        int numRetreats = retreats.Count;
        // Each morale die is one retreat; for example, 2 morale dice request 2 retreats.
        if (numRetreats > 0)
        {
            combat.DieResultProcessing = DieResult.Morale;

            yield return PersistentGameObject.Instance.StartCoroutine(RetreatLogic.Instance.CoroutineRetreatSequence(combat, numRetreats));
        }
        yield break;
    }

    //---------------------------------------------------------------------------
    private IEnumerator CoroutinePerformLore(CombatResults combat, PlayerController receivingPlayer, GameUICombatResults combatUI)
    {
        List<CombatDie> loreResults = combat.GetDiceWithFace(DieResult.Lore);
        if (loreResults.Count == 0)
        {
            yield break;
        }

        // The current face is recorded, an effect spawns on the lore pips, and then the count is
        // added to the player.
        combat.DieResultProcessing = DieResult.Lore;
        combatUI.SpawnOneshotEffectOnPip(loreResults, EffectType.PipLoreGain);
        // Each lore die adds one; for example, 2 lore dice raise LoreCount by 2.
        receivingPlayer.Data.LoreCount += loreResults.Count;
        _gameUI.ShowLoreQtyChange(receivingPlayer);

        yield return new WaitForSeconds(1.0f);
    }

    //---------------------------------------------------------------------------
    public static IEnumerator CoroutineAdvanceDecision(UnitController attacker, HexController evacuatedHex)
    {
        // An advance is offered only into an adjacent hex the attacker can occupy; otherwise the
        // method waits one frame and ends.
        if (!HexHelper.AreAdjacentHexes(attacker.CurrentHex, evacuatedHex) || !attacker.CanOccupy(evacuatedHex))
        {
            yield return null;
            yield break;
        }

        //turn on advance indicator for all advanceable directions.
        UtilityAdvance advanceUtil;
        // A unit that can pursue gets the pursue utility; any other unit gets the plain advance
        // utility, added to the GameController object.
        if (attacker.CanPursue)
        {
            advanceUtil = GameController.Instance.gameObject.AddComponent<UtilityPursue>();
        }
        else
        {
            advanceUtil = GameController.Instance.gameObject.AddComponent<UtilityAdvance>();
        }

        if (advanceUtil == null)
        {
            yield break;
        }
        advanceUtil.Initialize(attacker, evacuatedHex);

        yield return null;

        // The flag is lowered by the UtilityEnded callback below.
        bool waitUtility = true;
        System.Action <UtilityBase> waitFunc =
            delegate(UtilityBase UtilityEnded){ waitUtility = false; };

        advanceUtil.UtilityEnded += waitFunc;
        // The wait happens only if the utility actually started, so a utility that failed to start
        // does not block combat.
        if (UtilityBase.TryStartUtility(advanceUtil))
        {
            while (waitUtility)
            {
                yield return null;
            }
        }
        // The callback is removed after the wait, whether or not the utility started.
        advanceUtil.UtilityEnded -= waitFunc;
        yield return null;
    }
    //---------------------------------------------------------------------------
    private static void AddModifierResultsToRoll(CombatResults combat)
    {
        // Retrieve attacker die modifiers
        ModifierCombatAddDieSymbol[] cachedAdds = combat.Attacker.GetComponents<ModifierCombatAddDieSymbol>();
        // Each offensive add-die modifier component on the attacker adds one die with a preset
        // symbol and effects. Defensive components on the defender do the same below.
        foreach (ModifierCombatAddDieSymbol modifier in cachedAdds)
        {
            if (modifier.IsOffensive())
            {
                combat.AddDieToRoll(new CombatDieWithEffects(modifier.AddedSymbol, modifier.EffectReveal, modifier.EffectBG));
            }
        }

        // Retrieve defender die modifiers
        cachedAdds = combat.Defender.GetComponents<ModifierCombatAddDieSymbol>();
        foreach (ModifierCombatAddDieSymbol modifier in cachedAdds)
        {
            if (modifier.IsDefensive())
            {
                combat.AddDieToRoll(new CombatDieWithEffects(modifier.AddedSymbol, modifier.EffectReveal, modifier.EffectBG));
            }
        }
    }

    //-------------------------------------
    private static int DetermineDamageDealt(CombatResults dieResults)
    {
        if (dieResults == null)
        {
            DebugBehaviour.LogWarning("DetermineDamageDealt(): Results are null.");
            return 0;
        }

        int totalDamageInRoll = 0;
        totalDamageInRoll += dieResults.GetDieFaceCount(DieResult.Hit);
        // Damage is returned as a negative number; for example, 2 hit faces give -2 for the damage
        // sequence.
        return -totalDamageInRoll;
    }

    //-------------------------------------
    private static int DetermineNumberOfRetreats(CombatResults dieResults)
    {
        if (dieResults == null)
        {
            DebugBehaviour.LogWarning("DetermineNumberOfRetreats(): Results are null");
            return 0;
        }

        // The number of retreats equals the morale face count.
        return dieResults.GetDieFaceCount(DieResult.Morale);
    }

    //-------------------------------------
    public static int GetNumberOfDiceToRoll(UnitController attackingUnit, UnitController defendingUnit, bool includeHidden = true)
    {
        if (attackingUnit == null || defendingUnit == null)
        {
            return 0;
        }

        // Uses the units' current hexes; the other overload can price a fight from other hexes.
        return GetNumberOfDiceToRoll(attackingUnit, defendingUnit, attackingUnit.CurrentHex, defendingUnit.CurrentHex, includeHidden);
    }

    //-------------------------------------
    public static int GetNumberOfDiceToRoll(UnitController attackingUnit, UnitController defendingUnit, HexController attackingHex, HexController defendingHex, bool includedHidden = true)
    {
        if (attackingUnit == null || defendingUnit == null)
        {
            return 0;
        }

        // The dice count is the attacker's max combat value for this pairing, with includedHidden
        // passed through.
        return
        attackingUnit.GetMaxCombatValue(new CombatResults(attackingUnit, attackingHex, defendingUnit, defendingHex), includedHidden);
    }

    //---------------------------------------------------------------------------
    public override void UpdatePhaseProgress()
    {
        // Nothing updates once the game is over.
        if (_gameController.IsGameOver)
        {
            return;
        }

        float currentProgress = GetPhaseProgressPercent();
        bool isPhaseComplete = Mathf.Approximately(currentProgress, 1.0f);

        // If complete and has units that sit still, advance to mobility phase
        if (!_gameController.CurrentPlayer.IsAI &&
            isPhaseComplete &&
            HasUnitsThatTriggerMobility())
        {
            // A complete human phase with mobility units commits at once, skipping the bar and
            // queue refresh.
            OnCommit();
            return;
        }

        // Lore card availability and the defensive-lore notification are refreshed on every
        // progress update.
        _gameController.CurrentPlayer.CheckLoreCardAvailability();
        ShowDefensiveLoreNotification();

        _gameUI.PhaseArea.SetPhaseProgress(this, GetPhaseProgressPercent());
        UpdateUnitQueue();
    }

    //---------------------------------------------------------------------------
    public override void ResumePhase()
    {
        base.ResumePhase();
        RefreshTargets();
    }

    //---------------------------------------------------------------------------
    public void RefreshTargets()
    {
        //NOTE: probably would be better to add observer to listen to when a unit
        //moves to see when units should be displayed back.
        if (_gameController.CurrentPlayer == _gameController.LocalPlayer)
        {
            if (!_gameController.IsGameOver)
            {
                // The selected unit is held locally because OnSelectNothing deselects it in the
                // controller.
                UnitController curSelection = GameController.Instance.SelectedUnit;
                if (curSelection != null)
                {
                    OnSelectNothing();
                    // Reselecting without the no-targets effect recomputes targets after units
                    // have moved.
                    SelectingNewUnit(curSelection, false);
                }
                else
                {
                    ShowUnitsThatCanAttack();
                }
            }
            // Runs on the local player's turn even after game over, where UpdatePhaseProgress
            // returns at once.
            UpdatePhaseProgress();
        }
    }

    //---------------------------------------------------------------------------
    protected override float GetPhaseProgressPercent()
    {
        // Find Units that have attacked
        List<UnitController> unitsThatHaveAttacked = FindUnitsThatHaveAttacked();
        int completedNum = unitsThatHaveAttacked.Count;

        // Find Units that CAN attack
        List<UnitController> unitsThatCanStillAttack = FindUnitsThatCanAttack();
        int numUnitsThatCanStillAttack = unitsThatCanStillAttack.Count;

        uint numOrdered = 0;
        foreach (UnitController unit in unitsThatCanStillAttack)
        {
            if (_unitsOrdered.Contains(unit))
            {
                numOrdered++;
            }
        }

        // Add it up
        if ((numUnitsThatCanStillAttack + completedNum) == 0)
        {
            return 1.0f;
        }

        // Progress is the share of units that have attacked. For example, 1 attacked and 2 still
        // able to attack give 1/3, about 0.33; with neither, the phase reads as complete.
        return completedNum / (float)(completedNum + numUnitsThatCanStillAttack);
    }

    //---------------------------------------------------------------------------
    public List<UnitController> FindUnitsThatCanAttack()
    {
        List<UnitController> unitsThatCanAttack = new List<UnitController>();

        // Find ones sitting still that can attack
        HashSet<UnitController> units = _gameController.CurrentPlayer.GetAllUnits();
        // This scans all the player's units, not only activated ones; a null set gives an empty
        // result.
        if (units != null)
        {
            foreach (UnitController unit in units)
            {
                if (unit == null) { continue; }
                // A unit counts only if it can attack, is not ordered and has at least one
                // attackable hex; a unit with no targets in range is left out.
                if (unit.CanAttack() && !_unitsOrdered.Contains(unit))
                {
                    if (FindAttackableHexes(unit).Count != 0)
                    {
                        unitsThatCanAttack.Add(unit);
                    }
                }
            }
        }
        return unitsThatCanAttack;
    }

    //---------------------------------------------------------------------------
    private List<UnitController> FindUnitsThatHaveAttacked()
    {
        List<UnitController> unitsThatHaveAttacked = new List<UnitController>();

        IEnumerable<UnitController> activatedUnits = _gameController.CurrentPlayer.GetActivatedUnits();
        if (activatedUnits != null)
        {
            foreach (UnitController activatedUnit in activatedUnits)
            {
                // A unit counts as having attacked only when it has no attacks left and attacked
                // during this phase; one that ran out some other way is not counted.
                if (activatedUnit.IsActivated && activatedUnit.Activation.AttacksRemaining == 0 && activatedUnit.Activation.AttackedDuringCombatPhase)
                {
                    unitsThatHaveAttacked.Add(activatedUnit);
                }   
            }
        }

        return unitsThatHaveAttacked;
    }

    //---------------------------------------------------------------------------
    private bool HasUnitsThatTriggerMobility()
    {
        IEnumerable<UnitController> units = GameController.Instance.CurrentPlayer.GetAllUnits();
        if (units != null)
        {
            foreach (UnitController unit in units)
            {
                // Any single living unit with HasMobility is enough to route the commit to the
                // mobility phase.
                if (unit.HasMobility && !unit.UnitData.IsDead)
                {
                    return true;
                }
            }
        }

        return false;
    }

    //---------------------------------------------------------------------------
    private void ShowUnitsThatCanAttack()
    {
        List<UnitController> unitsThatCanAttack = FindUnitsThatCanAttack();
        foreach (UnitController unit in unitsThatCanAttack)
        {
            UnitActivation unitActivation = unit.Activation;
            // Units whose Activation is null get no highlight.
            if(unitActivation != null)
            {
                HexBoard.SetHighlight(unit.CurrentHex, HexBoard.HexHighlightType.Activated);
            }
           
        }
    }

    //---------------------------------------------------------
    // AI Processing Functions
    //---------------------------------------------------------
    protected override void AIBeginPhase()
    {
        // AI - Kick off Attacks
        StartCoroutine(CoroutineAIAttackUnits());
    }

    //-----------------
    private IEnumerator CoroutineAIAttackUnits()
    {
        // The AI starts only after the current frame finishes.
        yield return new WaitForEndOfFrame();

        //if _curWc is building it's distance maps wait.
        if (_curWC.IsBuildingDistanceMaps)
        {
            // A thinking animation shows while _curWC builds its distance maps, and the loop waits
            // for that to finish before choosing targets.
            _gameUI.EnemyArea.SetThinkingAnimationVisible(true, false);
            while (_curWC.IsBuildingDistanceMaps)
            {
                yield return null;
            }
            _gameUI.EnemyArea.SetThinkingAnimationVisible(false, false);
        }

        // Lore cards are tried before any target is chosen.
        yield return StartCoroutine(CoroutinePlayBeginPhaseLoreCardAI());
        yield return StartCoroutine(CoroutineTryPlayAdhocLoreCard());

        UnitController bestSource;
        // The best pair is chosen from the units currently able to attack; the attacker comes back
        // through the out parameter.
        UnitController bestTarget = AICombatPhaseLogic.GetBestTarget(FindUnitsThatCanAttack(), out bestSource);

        // The loop runs until no pair is found, re-evaluating after each fight because units died,
        // moved or spent attacks.
        while (bestSource != null && bestTarget != null)
        {
            // Planned lore cards are tried on the attacker, then on the target, before the fight.
            yield return StartCoroutine(CoroutineTryPlannedTargetLoreCard(bestSource));
            yield return StartCoroutine(CoroutineTryPlannedTargetLoreCard(bestTarget));

            yield return StartCoroutine(CoroutineCombatSequence(bestSource, bestTarget));

            //after combat if there are any lore cards that will benefit a unit do it here.
            yield return StartCoroutine(CoroutineTryPlayAdhocLoreCard());

            bestTarget = AICombatPhaseLogic.GetBestTarget(FindUnitsThatCanAttack(), out bestSource);
        }

        yield return new WaitForSeconds(1.0f);
        // The AI commits after a 1 second pause, taking the same mobility or end-turn route as a
        // human commit.
        OnCommit();
    }

    /// <summary>
    /// Plays the AI's planned offensive lore card at the start of the phase, but only when that
    /// card is both an ILorePredetermine and an ILoreTargetMultipleUnits.
    /// </summary>
    private IEnumerator CoroutinePlayBeginPhaseLoreCardAI()
    {
        AIOrders.LoreOrderAI loreOrders = AIBaseLogic.CurrentOrders.LoreOrders;
        if (loreOrders == null)
        {
            yield break;
        }

        if (loreOrders.OffensiveCardToPlay != null)
        {
            LoreCardBase cardToPlay = loreOrders.OffensiveCardToPlay;
            if ((cardToPlay is ILorePredetermine && cardToPlay is ILoreTargetMultipleUnits))
            {
                yield return StartCoroutine(CoroutinePlayLoreCardAI(cardToPlay));
            }
        }
    }

    /// <summary>
    /// Forcing the phase to end commits normally, so the network is notified and mobility or end of
    /// turn is chosen as usual.
    /// </summary>
    public override void ForcePhaseEnd()
    {
        OnCommit();
    }
}
