/*
 * Runs the command phase of a turn: the current player picks a command card, orders units with it,
 * may pay lore to strip status effects from ordered units, then commits and moves on to PhaseMove.
 * BeginPhase branches three ways: AI players are driven by a coroutine that runs the AI logic and
 * commits, remote players wait for a network phase-done, and local players get the command UI. UI
 * events hooked in RegisterEvents feed the handlers, which change _selectedCommandCard and
 * _cardLocked; most changes end by redrawing highlights with ShowActivatableUnits, the advance
 * button with UpdatePhaseProgress and the unit queue with UpdateActivationQueue.
 * _removedStatusEffects records each paid removal per unit, so cancelling a unit or the whole card
 * puts the effects back and refunds lore, and OnCommit sends it with the ordered unit IDs in a
 * network message.
 */
using System.Linq;

using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// _gameController, _gameUI and _curWC are not declared here, so they come from PhaseBase, whose
/// commit, selection and event hooks this class overrides.
/// </summary>
public class PhaseCommand : PhaseBase {
  public const string kPhaseIcon = "PhaseCommand";

  private const string kNameLocKey = "UI_PhaseName_Command";

  /// <summary>
  /// Card whose activatable units are highlighted and whose orders are counted; cleared in
  /// BeginPhase and again at the end of OnCommit.
  /// </summary>
  CommandCardBase _selectedCommandCard = null;
  /// <summary>
  /// Becomes true only when a committed card has activatable units. While false, tapping units
  /// issues no orders, activatable hexes use the Command highlight instead of Selectable, and the
  /// activation queue is not refreshed. Set back to false when the card is cancelled.
  /// </summary>
  bool _cardLocked = false;

  /// <summary>
  /// Details the status effects that have been removed during the command phase.
  /// This is so that they can be re-added if the command card is cancelled.
  /// </summary>
  Dictionary<UnitController, ModifierStatusBase.StatusEffectTypes> _removedStatusEffects = new Dictionary<UnitController, ModifierStatusBase.StatusEffectTypes>();

  /// <summary>
  /// Details the created activated effect on a unit.
  /// </summary>
  Dictionary<UnitController, GameObject> _createdActivatedEffects = new Dictionary<UnitController, GameObject>();

  /// <summary>
  /// Current unit that we are making a status action for.
  /// </summary>
  UnitController _activatingUnit = null;

  #region Getters/Setters/Properties
  public override string PhaseSpriteIcon {
    get { return kPhaseIcon; }
  }
  #endregion Getters/Setters/Properties

  void Awake() {
    _phaseName = Localization.Get(kNameLocKey);
  }

  public override void BeginPhase() {
    base.BeginPhase();

    // PlayedCommandCard stays null from here until OnCommit assigns the committed card.
    _gameController.PlayedCommandCard = null;

    _gameUI.SelectionArea.LoadUnitQueue(null);
    _gameUI.SelectionArea.LoadUnitSelection(null);

    _selectedCommandCard = null;

    UpdatePhaseProgress();

    // AI turns run the AI coroutine, remote turns outside pass-and-play wait for the network, and
    // every other case is a local human, who gets the command UI.
    if (_gameController.CurrentPlayer.IsAI) {
      AIBeginPhase();
    }
    // If it is a remote player's turn and we are not in pass and play mode.
    else if (!_gameController.CurrentMission.IsPassAndPlay &&
             !_gameController.CurrentPlayer.IsLocalPlayer) {
      // Wait for phase done from network message.
      StartCoroutine(CoroutineWaitForNetworkPhaseDone());
    }
    else {
      // Sectional lines take their command colour for the phase; EndPhase puts NormColor back.
      foreach (var line in HexBoard.SectionalLines) {
        line.SetColor(line.CommandColor);
      }
      
      var player = _gameController.CurrentPlayer;

      _gameUI.SelectionArea.LoadUnitQueue(null);
      _gameUI.CommandArea.LoadPlayer(player);
      _gameUI.CommandArea.ShowAnimated();

      // Both coroutines are started side by side and not awaited, so the camera move and the
      // command-phase logic run concurrently.
      StartCoroutine(CameraController.Instance.CoroutineAnimateToCCPosition(player));
      StartCoroutine(_curWC.CoroutineBeginCommandPhaseLogic());
    }
  }

  public override void EndPhase() {
    base.EndPhase();

    foreach (var line in HexBoard.SectionalLines) {
      line.SetColor(line.NormColor);
    }

    _gameUI.SelectionArea.SetVisible(true);
    _gameUI.CommandArea.HideAnimated();

    HexBoard.ClearHighlights();

    // AI turns already run the end logic inside CoroutineAIBeginPhase. It is started on
    // PersistentGameObject.Instance so that it does not rely on this phase component staying
    // active, because Unity coroutines stop with the object that started them.
    if (!_gameController.CurrentPlayer.IsAI) {
      PersistentGameObject.Instance.StartCoroutine(_curWC.CoroutineEndCommandPhaseLogic());
    }
  }

  public override void ResumePhase() {
    base.ResumePhase();

    ShowActivatableUnits();

    UpdateActivationQueue();

    // The command area is shown again only when no dialog is open, so it is not drawn over one.
    if (_gameUI.ActiveDialog == null) {
      _gameUI.CommandArea.ShowAnimated();
    }
  }

  #region Handlers
  /// <summary>
  /// Selecting only previews a card; the coroutine waits a frame before adopting it and redrawing
  /// highlights, and does not lock it.
  /// </summary>
  void HandleCommandCardSelected(CommandCardBase cardSelected) {
    StartCoroutine(CoroutineNewCommandCard(cardSelected));
  }

  /// <summary>
  /// For every unit with recorded removals, AddStatusMod puts the stored flags back and reports a
  /// lore amount through its out parameter. The amounts are summed and credited to the player, and
  /// the map is emptied before every order on the card is undone.
  /// </summary>
  void HandleCommandCardCancelled(CommandCardBase cardCancelled) {
    // Revert all status effects to back where they once where.
    int effectCount = 0;
    int loreTotal = 0;
    int loreModifier = 0;
    foreach (var stauts in _removedStatusEffects) {
      effectCount += ModifierStatusBase.AddStatusMod(stauts.Key,
                                                     stauts.Value,
                                                     out loreModifier);
      loreTotal += loreModifier;
    }

    _removedStatusEffects.Clear();

    GameController.Instance.CurrentPlayer.Data.LoreCount += loreTotal;
    _gameUI.LoreArea.SetLoreQty(GameController.Instance.CurrentPlayer.Data.LoreCount);

    StartCoroutine(CoroutineRemoveAllActivationsForCurrentCard());
  }

  /// <summary>
  /// Exhausted cards and cards with no activatable units are only previewed, with a notification,
  /// and leave _cardLocked unchanged. Any other card becomes the locked selection and can issue
  /// orders.
  /// </summary>
  void HandleCommandCardCommitted(CommandCardBase committedCard) {
    AudioController.Play(SoundHookID.Command_Tap_CardSelection);

    if (committedCard.IsExhausted) {
      HandleCommandCardSelected(committedCard);

      // Standard card types report that they are exhausted; every other type reports that it is
      // spent.
      if (CommandCardBase.IsTypeIDStandard(committedCard.TypeID)) {
        _gameUI.NotificationArea.TextNotification
                               .ShowText(Localization.Get("UI_GameNotification_CommandExhausted"));
      }
      else {
        _gameUI.NotificationArea.TextNotification
                               .ShowText(Localization.Get("UI_GameNotification_CommandSpent"));
      }

    }
    else if (committedCard.GetActivatableUnits() == null ||
        committedCard.GetActivatableUnits().Count == 0) {
      HandleCommandCardSelected(committedCard);

      _gameUI.NotificationArea.TextNotification
                              .ShowText(Localization.Get("UI_GameNotification_CommandInvalid"));
    }
    else {
      _selectedCommandCard = committedCard;

      _cardLocked = true;

      _gameUI.NotificationArea.TextNotification
                              .ShowText(Localization.Get("UI_GameNotifiaction_CommandPicked"));

      _gameUI.CommandArea.ShowCommittedCommandCard(_selectedCommandCard); 

      // _selectedCommandCard is already set, but the coroutine redraws highlights a frame later
      // with _cardLocked true, so activatable units appear as Selectable.
      StartCoroutine(CoroutineNewCommandCard(committedCard));

      CameraController.Instance.AnimateToStartPosition(_gameController.CurrentPlayer);
    } // if-else
  }

  /// <summary>
  /// Only declining to pay for a stun has a consequence: the unit loses its activation. Declining
  /// any other effect leaves that effect in place and keeps the unit ordered.
  /// </summary>
  void HandleCancelStatusEffectRemoval(IModifierStatus effectToRemove) {
    // Nothing to remove.
    if (_activatingUnit == null) {
      return;
    }

    if (effectToRemove is ModifierStatusStunned) {
      // This stops every coroutine on this component, including the CoroutineRemoveStatusEffects
      // loop waiting on the dialog, so no further effects are offered for this unit. The darkening
      // is hidden here because that loop never reaches its own cleanup.
      StopAllCoroutines();

      if (_gameUI.DialogDarkening.IsActive) {
        _gameUI.DialogDarkening.HideDarkening();
      }

      _gameUI.NotificationArea.TextNotification
                              .ShowText(string.Format(Localization.Get("UI_GameNotification_Command_StunnedUnit"),
                                                      _activatingUnit.UnitData.NameLocalized));

      StartCoroutine(CoroutineRemoveActivation(_activatingUnit));
    }
  }

  /// <summary>
  /// The unit and effect type are read before RemoveStatusEffect runs, and the cost is then taken
  /// from the current player's lore. Effects that are not ModifierStatusBase are removed and paid
  /// for but not recorded, so a later cancel cannot restore them.
  /// </summary>
  void HandleConfirmStatusEffectRemoval(IModifierStatus effectToRemove) {
    // Effect.
    EffectFactory.Create(EffectType.RemoveStatus,
                         effectToRemove.GetGameObject().transform.position);

    AudioController.Play(SoundHookID.Command_Tap_StatusDialog_PayLore);

    // Add status effect to a dictionary that holds all the units and the
    // effects removed per unit. This is so that if the command card is
    // cancelled we can re-add the status effects.
    var unit = effectToRemove.GetGameObject().GetComponent<UnitController>();
    var statusEffect = effectToRemove as ModifierStatusBase;
    if (statusEffect != null) {
      AddStatusEffectRemovedForUnit(unit,
                                    statusEffect.StatusType);
    }

    // Remove status effect.
    effectToRemove.RemoveStatusEffect();

    // Deduct lore from player's pool.
    GameController.Instance.CurrentPlayer.Data.LoreCount -= effectToRemove.LoreCostToRemove();
    GameUIManager.Instance.SetLoreQtyForPlayer(GameController.Instance.CurrentPlayer);
  }

  void AddStatusEffectRemovedForUnit(UnitController targetUnit,
                                     ModifierStatusBase.StatusEffectTypes effectRemoved) {
    // Values are combined with bitwise OR, so a unit keeps one entry holding every type removed
    // from it during the phase.
    if (_removedStatusEffects.ContainsKey(targetUnit)) {
      _removedStatusEffects[targetUnit] |= effectRemoved;
    }
    else {
      _removedStatusEffects.Add(targetUnit, effectRemoved);
    }
  }

  /// <summary>
  /// AI turns take their card from AIBaseLogic.CurrentOrders. The method returns without changing
  /// phase if there is no card, or if a human player has issued no normal orders.
  /// </summary>
  protected override void OnCommit() {
    base.OnCommit();

    if (_gameController.CurrentPlayer.IsAI) {
      _selectedCommandCard = AIBaseLogic.CurrentOrders.Card;
    }

    if (_selectedCommandCard == null) {
      return;
    }

    // This means the player pressed the "Advance" button without choosing any units.
    if (!_gameController.CurrentPlayer.IsAI &&
        _selectedCommandCard.NormalOrderedCount == 0) {
      return;
    }

    var unitIDs = new List<uint>();
    var statusUnitEffectsRemoved = new List<ModifierStatusBase.StatusEffectTypes>();
    // unitIDs and statusUnitEffectsRemoved are parallel arrays with the same index per ordered
    // unit. For example, units A (with removals recorded) and B give IDs [A.UID, B.UID] and
    // effects [A's recorded flags, Invalid].
    foreach (var orderedUnit in _selectedCommandCard.GetOrderedUnits()) {
      unitIDs.Add(orderedUnit.UID);

      if (_removedStatusEffects.ContainsKey(orderedUnit)) {
        statusUnitEffectsRemoved.Add(_removedStatusEffects[orderedUnit]);
      }
      else {
        statusUnitEffectsRemoved.Add(ModifierStatusBase.StatusEffectTypes.Invalid);
      }
    }

    NetworkMessageController.SendMessage(new NetMessagePhaseCommand(_selectedCommandCard.TypeID,
                                                                    unitIDs.ToArray(),
                                                                    statusUnitEffectsRemoved.ToArray()),
                                         true);

    ClearAllEffects();

    // PlayedCommandCard is assigned before the local reference is cleared and the phase changes,
    // so PhaseMove can read the committed card.
    _gameController.PlayedCommandCard = _selectedCommandCard;

    _selectedCommandCard = null;

    GameController.Instance.TransitionToPhase<PhaseMove>();
  }

  protected override void OnPhaseAdvanceTapped() {
    base.OnPhaseAdvanceTapped();

    // If no card is locked, the player is told to pick one. If none of its orders are issued, the
    // player is told it is incomplete. If no activatable units remain, the card commits at once.
    // Otherwise a skip warning asks before committing with orders unused.
    if (!_cardLocked || _selectedCommandCard == null) {
      GameUIManager.Instance.NotificationArea
                            .TextNotification
                            .ShowText(Localization.Get("UI_GameNotification_Command_NoCard"));
    }
    else if (_selectedCommandCard.NormalOrderedCount == 0) {
      GameUIManager.Instance.NotificationArea
                            .TextNotification
                            .ShowText(Localization.Get("UI_GameNotification_Command_CommandNotComplete"));
    }
    else if (_selectedCommandCard.GetActivatableUnits() == null ||
             _selectedCommandCard.GetActivatableUnits().Count == 0) {
      OnCommit();
    }
    else {
      ShowSkipWarning();
    } // if-else
  }
	
  protected override void OnSelectedHex(HexController sourceHex) {
    base.OnSelectedHex(sourceHex);

    if (sourceHex.Data.CurrentUnit != null) {
      OnSelectedUnit(sourceHex.Data.CurrentUnit);
    }
    else {
      OnSelectNothing();
    }
  }

  protected override void OnSelectedUnit(UnitController newSelectedUnit) {
    base.OnSelectedUnit(newSelectedUnit);

    // During an enemy's turn a tap only selects the unit for viewing and issues no orders.
    if (_gameController.CurrentPlayer.IsEnemyToLocalPlayer) {
      _gameController.SelectUnit(newSelectedUnit);

      return;
    }

    SelectUnit(newSelectedUnit);

    // If we do have a selected command card, then we also need to create the effect
    // for the tile.
    if (_selectedCommandCard != null && _cardLocked) {
      // With a locked card, tapping an ordered unit cancels its order, and tapping an unordered
      // unit that the card can activate orders it.
      if (newSelectedUnit.IsActivated == true) {
        StartCoroutine(CoroutineRemoveActivation(newSelectedUnit));
      }
      else {
        if (_selectedCommandCard.GetActivatableUnits() != null &&
            _selectedCommandCard.GetActivatableUnits().Contains(newSelectedUnit) == true) {
          StartCoroutine(CoroutineActivateUnit(newSelectedUnit));
        }
      } // if-else
    } // if
  }

  protected override void OnSelectNothing() {
    base.OnSelectNothing();

    // The selection is cleared before the enemy-turn check, so even on an enemy turn an empty tap
    // deselects.
    _gameController.DeselectCurrentUnit(true);

    if (_gameController.CurrentPlayer.IsEnemyToLocalPlayer) {
      return;
    }

    ShowActivatableUnits();

    UpdateActivationQueue();
  }

  protected virtual void ShowSkipWarning() {
    _gameUI.PhaseArea.ShowSkipWarning(Localization.Get("UI_SkipCommand"));

    // Handlers are removed before being added; removing an absent handler does nothing, so
    // repeated warnings never subscribe twice.
    _gameUI.PhaseArea.SkipConfirmed -= OnSkipConfirmed;
    _gameUI.PhaseArea.SkipCancelled -= OnSkipCancelled;

    _gameUI.PhaseArea.SkipConfirmed += OnSkipConfirmed;
    _gameUI.PhaseArea.SkipCancelled += OnSkipCancelled;
  }

  protected void HideSkipWarning() {
    _gameUI.PhaseArea.HideSkipWarning();

    _gameUI.PhaseArea.SkipConfirmed -= OnSkipConfirmed;
    _gameUI.PhaseArea.SkipCancelled -= OnSkipCancelled;
  }

  protected virtual void OnSkipConfirmed() {
    HideSkipWarning();

    OnCommit();
  }

  void OnSkipCancelled() {
    HideSkipWarning();
  }
  #endregion Handlers

  /// <summary>
  /// Repaints the board from scratch in layers: the next player's units get the enemy highlight,
  /// the current player's activated orderable units get the ordered highlight, then the card's
  /// activatable units get Selectable when locked or Command when only previewed. The card is
  /// marked usable only if at least one unit can still be activated.
  /// </summary>
  private void ShowActivatableUnits() {
    HexBoard.ClearHighlights();

    if (_selectedCommandCard == null) {
      return;
    }

    // Highlight all enemy units.
    var enemyUnits = _gameController.GetNextPlayer().GetAllUnits();
    if (enemyUnits != null) {
      foreach (var enemyUnit in enemyUnits) {
        HexBoard.SetHighlight(enemyUnit.CurrentHex,
                              HexBoard.HexHighlightType.EnemyHighlight);
      }
    }

    var allOrderableUnits = _gameController.CurrentPlayer.GetOrderableUnits();
    if (allOrderableUnits != null) {
      foreach (var orderedUnit in allOrderableUnits) {
        if (orderedUnit.IsActivated) {
          HexBoard.SetHighlight(orderedUnit.CurrentHex, HexBoard.HexHighlightType.CommandPhaseOrdered);
        }
      }
    }

    var activatableUnits = _selectedCommandCard.GetActivatableUnits();
    if (activatableUnits == null || activatableUnits.Count == 0) {
      _gameUI.CommandArea.SetCurrentCommandCardUsable(false);

      return;
    }

    foreach (var unit in activatableUnits) {
      if (_cardLocked == true) {
        HexBoard.SetHighlight(unit.CurrentHex, HexBoard.HexHighlightType.Selectable);
      }
      else {
        HexBoard.SetHighlight(unit.CurrentHex, HexBoard.HexHighlightType.Command);
      }
    } // foreach

    _gameUI.CommandArea.SetCurrentCommandCardUsable(true);
  }

  /// <summary>
  /// Waits one frame before adopting the card, then redraws highlights and the progress state.
  /// </summary>
  IEnumerator CoroutineNewCommandCard(CommandCardBase newSelectedCard) {
    yield return null;

    _selectedCommandCard = newSelectedCard;

    ShowActivatableUnits();

    UpdatePhaseProgress();
  }

  #region Handlers
  public override void UpdatePhaseProgress() {
    // Lore-card availability is rechecked on every progress update; the button refresh is a frame
    // later.
    _gameController.CurrentPlayer.CheckLoreCardAvailability();

    StartCoroutine(CoroutineUpdatePhaseProgress());
  }

  /// <summary>
  /// The progress is ordered / min(TotalOrders, activatable + ordered). For example, with
  /// TotalOrders 3, 1 unit ordered and 1 still activatable, min(3, 2) = 2 gives 0.5. Once nothing
  /// else is activatable, 1 / min(3, 1) gives 1.0.
  /// </summary>
  protected override float GetPhaseProgressPercent() {
    if (_selectedCommandCard != null) {
      int numOrdered = _selectedCommandCard.NormalOrderedCount;

      // You can activate for dupicates if more than one group of units are in range for that one special card.
      var activatableUnits = _selectedCommandCard.GetActivatableUnits();
      int numActivatable = activatableUnits == null ? 0 : activatableUnits.Count;

      int totalOrders = Mathf.Min(_selectedCommandCard.TotalOrders,
                                  numActivatable + numOrdered);

      return (float)numOrdered / (float)totalOrders;
    }

    return 0f;
  }

  IEnumerator CoroutineUpdatePhaseProgress() {
    yield return null;

    // The advance button shows the movement graphic and glows only once IsPhaseDone reports true;
    // otherwise it keeps the command graphic without glow.
    if (IsPhaseDone()) {
      _gameUI.PhaseArea.SetAdvanceButtonGraphic("PhaseAdvance/PhaseAdvance_Movement");
      _gameUI.PhaseArea.SetAdvancePhaseGlowActive(true);
    }
    else {
      _gameUI.PhaseArea.SetAdvanceButtonGraphic("PhaseAdvance/PhaseAdvance_Command");
      _gameUI.PhaseArea.SetAdvancePhaseGlowActive(false);
    }
  }

  /// <summary>
  /// Dialog show and hide events toggle the command area only on the local player's turn.
  /// </summary>
  void HandleDialogDone() {
    if (_gameController.CurrentPlayer.IsLocalPlayer) {
      _gameUI.CommandArea.ShowAnimated();
    }
  }

  void HandleDialogShowing() {
    if (_gameController.CurrentPlayer.IsLocalPlayer) {
      _gameUI.CommandArea.HideAnimated();
    }
  }
  #endregion Handlers

  #region Utility Functions
  /// <summary>
  /// Utility function to select a given unit.
  /// </summary>
  /// <param name="toSelect">The unit to be selected.</param>
  void SelectUnit(UnitController toSelect) {
    if (toSelect == null) {
      return;
    }

    AudioController.Play(SoundHookID.UI_Button);

    _gameController.SelectUnit(toSelect);

    // Determine which units are still active for the current command card.
    ShowActivatableUnits();

    // Only disable the unit if we don't have a command card selected.
    if (_selectedCommandCard == null) {
      // Runs after ShowActivatableUnits has cleared and redrawn the board, so this Disabled mark
      // is not wiped.
      HexBoard.SetHighlight(toSelect.CurrentHex, HexBoard.HexHighlightType.Disabled);
    }

    UpdateActivationQueue();
  }

  IEnumerator CoroutineActivateUnit(UnitController toActivate) {
    if (toActivate == null) {
      yield break;
    }

    // For AI players the camera focuses on the unit and the coroutine waits out the focus
    // animation before ordering it.
    if (_gameController.CurrentPlayer.IsAI) {
      CameraController.Instance.AnimateFocusWorldPositionTo(toActivate.transform.position);
      yield return new WaitForSeconds(CameraController.Instance.FocusAnimationDuration);
    }

    // Remembered so that the status-removal dialog handlers know which unit a stun cancellation
    // applies to.
    _activatingUnit = toActivate;
    
    // Effects.
    EffectFactory.Create(EffectType.CommandUnit, toActivate.transform.position);
    AudioController.Play(SoundHookID.Command_OrderUnit);

    toActivate.ActivateUnit();

    _selectedCommandCard.IssueOrder(toActivate);
    ShowActivatableUnits();

    // Set after ShowActivatableUnits, which clears all highlights first, so the ordered mark
    // survives.
    HexBoard.SetHighlight(toActivate.CurrentHex, HexBoard.HexHighlightType.CommandPhaseOrdered);

    UpdatePhaseProgress();
    AddActivatedEffectToUnit(toActivate);

    // Status removal runs last, after the order is counted and the progress updated, so a stun
    // that cannot be paid for cancels an order that is already issued.
    yield return StartCoroutine(CoroutineRemoveStatusEffects(toActivate));
  }

  /// <summary>
  /// Walks the IModifierStatus components on the unit and its children one at a time, showing the
  /// removal dialog and polling each frame until it closes. Each check uses the current lore, which
  /// the confirm handler lowers, so later effects are judged against what is left. Example: with 1
  /// lore and a stun costing 2, the unit's activation is removed and no more effects are offered.
  /// </summary>
  IEnumerator CoroutineRemoveStatusEffects(UnitController unit) {
    var statusEffects = unit.GetComponentsInChildren(typeof(IModifierStatus));
    if (statusEffects.Length <= 0) {
      yield break;
    }

    foreach (var effect in statusEffects) {
      var effectStatus = (IModifierStatus)effect;

      // Check if the player has enough lore to remove this effect, if not then skip the
      // effect.
      if (_gameController.CurrentPlayer.Data.LoreCount < effectStatus.LoreCostToRemove()) {
        // Stunned.
        if (effectStatus is ModifierStatusStunned) {
          _gameUI.NotificationArea
                  .TextNotification
                  .ShowText(Localization.Get("UI_GameNotification_Command_StunnedLore"));
          StartCoroutine(CoroutineRemoveActivation(_activatingUnit));

          break;
        }
        else {
          continue;
        }
      } // if

      if (_gameUI.DialogDarkening.IsActive == false) {
        _gameUI.DialogDarkening.ShowDarkening();
      }

      _gameUI.DialogRemoveEffect.ShowStatusEffect(unit, effectStatus);

      while (_gameUI.DialogRemoveEffect.IsVisible == true) {
        yield return null;
      }
    }

    // Hidden once every effect has been handled or skipped; the stun-cancel handler does its own
    // hiding because StopAllCoroutines prevents this step.
    if (_gameUI.DialogDarkening.IsActive) {
      _gameUI.DialogDarkening.HideDarkening();
    }
  }

  void OnUnitQueueSelection(UnitController unitSelected) {
    SelectUnit(unitSelected);
  }

  /// <summary>
  /// Units already in _createdActivatedEffects are skipped; otherwise an ActivateUnit effect is
  /// created at the unit's position.
  /// </summary>
  void AddActivatedEffectToUnit(UnitController unit) {
    if (_createdActivatedEffects.ContainsKey(unit)) {
      return;
    }

    EffectFactory.Create(EffectType.ActivateUnit, unit.transform.position);
  }

  /// <summary>
  /// Destroys each stored effect object and empties the map; called on commit and when the whole
  /// card is cancelled.
  /// </summary>
  void ClearAllEffects() {
    foreach (var effect in _createdActivatedEffects.Values) {
      Destroy(effect);
    }

    _createdActivatedEffects.Clear();
  }

  /// <summary>
  /// This method changes the status icon in the selection area of the active units
  /// that are under a controllers control.
  /// </summary>
  void UpdateActivationQueue() {
    // The queue is refreshed only while a locked card is in play on the local side's turn.
    if (_selectedCommandCard == null || _cardLocked == false ||
        _gameController.CurrentPlayer.IsEnemyToLocalPlayer) {
      return;
    }

    var activeUnits = new List<UnitController>();

    FENVIBEXTools.AddRangeSafe(activeUnits,
                          GameController.Instance.CurrentPlayer.GetActivatedUnits());

    // The selected unit is left out of the queue; Remove does nothing if it is not in the list.
    activeUnits.Remove(GameController.Instance.SelectedUnit);

    _gameUI.SelectionArea.LoadUnitQueue(activeUnits);
  }

  /// <summary>
  /// Undoes one order: destroys the unit's activation component, resets its hex to Selectable,
  /// restores any recorded status flags with their lore refund, cancels the order on the card and
  /// redraws.
  /// </summary>
  IEnumerator CoroutineRemoveActivation(UnitController toDeactivate) {
    var activation = toDeactivate.Activation;

    if (activation == null) {
      yield break;
    }

    Destroy(activation);

    HexBoard.SetHighlight(toDeactivate.CurrentHex,
                          HexBoard.HexHighlightType.Selectable);

    // Unity carries out Destroy after the current update, so this wait lets the component be gone
    // before the status and order are changed.
    yield return new WaitForEndOfFrame();

    // Add removed status effects to the unit, if applicable.
    if (_removedStatusEffects.ContainsKey(toDeactivate)) {
      int loreCostToAdd = 0;
      ModifierStatusBase.AddStatusMod(toDeactivate,
                                      _removedStatusEffects[toDeactivate],
                                      out loreCostToAdd);

      _gameController.CurrentPlayer.Data.LoreCount += loreCostToAdd;
      _gameUI.SetLoreQtyForPlayer(_gameController.CurrentPlayer);

      _removedStatusEffects.Remove(toDeactivate);
    }

    _gameController.SelectUnit(null);
    _selectedCommandCard.CancelOrder(toDeactivate);

    ShowActivatableUnits();

    UpdatePhaseProgress();
    UpdateActivationQueue();
  }

  /// <summary>
  /// Cancels every order on the card, destroying each unit's activation, then a frame later
  /// deselects, unlocks the card, resets it and reloads the command area so another card can be
  /// chosen.
  /// </summary>
  protected IEnumerator CoroutineRemoveAllActivationsForCurrentCard() {
    if (_selectedCommandCard != null) {
      var unitsOrdered = _selectedCommandCard.GetOrderedUnits();

      if (unitsOrdered != null) {
        foreach (var unitToCancel in unitsOrdered) {
          var activation = unitToCancel.Activation;
          if (activation != null) {
            Destroy(activation);
          }

          _selectedCommandCard.CancelOrder(unitToCancel);
        }

        UpdatePhaseProgress();
      }
    }

    yield return null;

    _gameController.DeselectCurrentUnit(true);

    UpdatePhaseProgress();
    UpdateActivationQueue();

    // Unlocked before the command area reloads, so later taps preview instead of ordering.
    _cardLocked = false;

    _selectedCommandCard.ResetToStartValues();
    _gameUI.CommandArea.LoadPlayer(_gameController.CurrentPlayer);

    ClearAllEffects();

    StartCoroutine(CameraController.Instance.CoroutineAnimateToCCPosition(_gameController.CurrentPlayer));
  }
  #endregion Utility Functions

  #region Parent Overrides
  protected override void RegisterEvents() {
    // Unregistering first keeps a second registration from subscribing every handler twice.
    UnregisterEvents();

    base.RegisterEvents();

    _gameUI.SelectionArea.ActiveUnitQueue.UnitSelected += OnUnitQueueSelection;

    _gameUI.CommandArea.CardSelected += HandleCommandCardSelected;
    _gameUI.CommandArea.CardCommitted += HandleCommandCardCommitted;
    _gameUI.CommandArea.CardCancelled += HandleCommandCardCancelled;

    _gameUI.DialogRemoveEffect.Cancel += HandleCancelStatusEffectRemoval;
    _gameUI.DialogRemoveEffect.Confirm += HandleConfirmStatusEffectRemoval;

    _gameUI.DialogShowing += HandleDialogShowing;
    _gameUI.DialogDone += HandleDialogDone;
  }

  protected override void UnregisterEvents() {
    base.UnregisterEvents();

    _gameUI.SelectionArea.ActiveUnitQueue.UnitSelected -= OnUnitQueueSelection;

    _gameUI.CommandArea.CardSelected -= HandleCommandCardSelected;
    _gameUI.CommandArea.CardCommitted -= HandleCommandCardCommitted;
    _gameUI.CommandArea.CardCancelled -= HandleCommandCardCancelled;

    _gameUI.DialogRemoveEffect.Cancel -= HandleCancelStatusEffectRemoval;
    _gameUI.DialogRemoveEffect.Confirm -= HandleConfirmStatusEffectRemoval;

    _gameUI.DialogShowing -= HandleDialogShowing;
    _gameUI.DialogDone -= HandleDialogDone;
  }

  /// <summary>
  /// A remote player's phase-done goes straight to PhaseMove without running OnCommit here.
  /// </summary>
  protected override void NetPhaseDone() {
    GameController.Instance.TransitionToPhase<PhaseMove>();
  }

  protected override void AIBeginPhase() {
    StartCoroutine(CoroutineAIBeginPhase());
  }
  #endregion Parent Overrides

  #region AI Methods
  /// <summary>
  /// Each step is awaited through yield return StartCoroutine, so the order is: wait for distance
  /// maps, begin logic, AI command choice for this player ID, end logic, show the chosen card, then
  /// commit. OnCommit reads the card the AI stored in AIBaseLogic.CurrentOrders.
  /// </summary>
  IEnumerator CoroutineAIBeginPhase() {
    yield return new WaitForEndOfFrame();

    _gameUI.EnemyArea.SetThinkingAnimationVisible(true, false);

    // First, wait until we are not building the distance maps.
    while (_curWC.IsBuildingDistanceMaps) {
      yield return null;
    }

    yield return StartCoroutine(_curWC.CoroutineBeginCommandPhaseLogic());

    yield return StartCoroutine(AICommandPhaseLogic.CoroutinePerformPhase(_gameController.CurrentPlayer.Data.ID));

    yield return StartCoroutine(_curWC.CoroutineEndCommandPhaseLogic());

    _gameUI.EnemyArea.SetThinkingAnimationVisible(false, false);
    _gameUI.EnemyArea.CommandCardDialog.ShowCard(AIBaseLogic.CurrentOrders.Card,
                                                 _gameController.CurrentPlayer.Data.Faction);

    OnCommit();
  }
  #endregion AI Methods

  #region Debug
  /// <summary>
  /// Forces the phase through: takes the Forfeit card from the local player's scout hand, orders
  /// one random activatable unit with it without offering status removal, and commits. Each missing
  /// step logs a warning and leaves the phase as it is.
  /// </summary>
  public override void ForcePhaseEnd() {
    var player = GameController.Instance.LocalPlayer;
    if (player == null) {
      DebugBehaviour.LogWarning("No local player");
      return;
    }

    var scoutCCs = player.GetScoutCommandCardHand();
    if (scoutCCs == null) {
      DebugBehaviour.LogWarning("No scout CCs");
      return;
    }

    // Select the Forfeit card from the scout hand.
    _selectedCommandCard = scoutCCs.FirstOrDefault((card) => card.TypeID == CommandCardType.CC_Forfeit);
    if (_selectedCommandCard == null) {
      DebugBehaviour.LogWarning("Unable to find Refresh CC");
      return;
    }

    // Activate a random unit.
    var validUnits = _selectedCommandCard.GetActivatableUnits();
    if (validUnits == null) {
      DebugBehaviour.LogWarning("No activatable units");
      return;
    }

    var randomUnit = validUnits.GetRandomElement();
    if (randomUnit == null) {
      DebugBehaviour.LogWarning("No random unit selected");
      return;
    }

    // Effects.
    EffectFactory.Create(EffectType.CommandUnit, randomUnit.transform.position);
    AudioController.Play(SoundHookID.Command_OrderUnit);

    randomUnit.ActivateUnit();

    _selectedCommandCard.IssueOrder(randomUnit);

    HexBoard.SetHighlight(randomUnit.CurrentHex, HexBoard.HexHighlightType.CommandPhaseOrdered);

    UpdatePhaseProgress();
    AddActivatedEffectToUnit(randomUnit);

    // Move to Move Phase.
    OnCommit();
  }
  #endregion Debug
}
