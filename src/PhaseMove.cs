using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

///////////////////////////////////////////////////////////////////////////////
//  CLASS
///////////////////////////////////////////////////////////////////////////////
public class PhaseMove : PhaseBase
{
	//==========================================================================
	// CONSTANTS
	//==========================================================================
	public const string kPhaseIcon = "PhaseMovement";

	private const string kNameLocKey = "UI_PhaseName_Movement";

	//==========================================================================
	// EVENTS
	//==========================================================================
	public event Action<PhaseMove> Committing;

	//==========================================================================
	// MEMBER VARIABLES
	//==========================================================================
	protected List<UnitController> _activatedUnits = new List<UnitController>();
	protected List<UnitController> _orderedUnits = new List<UnitController>();
	protected UnitController _pendingUnit;
	protected HexController _pendingDestination;
	protected HashSet<HexController> _pendingMoves = new HashSet<HexController>();
	protected bool _IsMovingUnit = false;

	protected Dictionary<HexController, EffectBillboardTexture> _rangeHexes = new Dictionary<HexController, EffectBillboardTexture>();
	protected Queue<EffectBillboardTexture> _rangedTargetPool = new Queue<EffectBillboardTexture>();

	protected bool _allowAdvance = true;

	public override string PhaseSpriteIcon { get { return kPhaseIcon; } }

	//==========================================================================
	// FUNCTIONS
	//==========================================================================
	void Awake()
	{
		_phaseName = Localization.Get(kNameLocKey);
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.BeginPhase()
	//
	///////////////////////////////////////////////////////////////////////////
	public override void BeginPhase()
	{
		base.BeginPhase();

		InitializeUnitCollections();

		if (_gameController.CurrentPlayer.IsAI == true)
		{
			AIBeginPhase();
		}
		else if (_gameController.CurrentMission.IsPassAndPlay == false && _gameController.CurrentPlayer.IsLocalPlayer == false)
		{
			StartCoroutine(CoroutineWaitForNetworkPhaseDone());
		}
		else
		{
			NetworkMessageController.SendMessage( new NetMessageSyncPlayer( true ) );
            foreach (UnitController unit in _activatedUnits)
            {
                unit.ActivateUnit();
            }

			UnitController unitToSelect = _gameController.SelectedUnit;
			if (! _activatedUnits.Contains(unitToSelect))
			{
				unitToSelect = null;
			}
			if (unitToSelect == null)
			{
				if (_activatedUnits.Count == 0)
				{
					return;
				}
				unitToSelect = _activatedUnits[0];
			}

			CameraController.Instance.AnimateFocusWorldPositionTo(unitToSelect.transform.position, 0.6f);
			SelectUnit(unitToSelect);
		}
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.EndPhase()
	//
	///////////////////////////////////////////////////////////////////////////
	public override void EndPhase()
	{
		base.EndPhase();

		UnregisterModifierListener(_pendingUnit);
		_pendingUnit = null;
		_pendingMoves = null;
		_pendingDestination = null;
		
		ShowInRangeEnemiesForUnit(null);
		_rangeHexes.Clear();
		for (; _rangedTargetPool.Count > 0; ) { GameController.Destroy(_rangedTargetPool.Dequeue().gameObject); }
		_rangedTargetPool.Clear();

		HexBoard.ClearHighlights();
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.OnCommit()
	//
	///////////////////////////////////////////////////////////////////////////
	protected override void OnCommit()
	{
		base.OnCommit();

		SendNetPhaseDone();
		_gameUI.SelectionArea.LoadUnitQueue(null);
        _gameController.TransitionToPhase<PhaseAttack>();
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.NetPhaseDone()
	//
	///////////////////////////////////////////////////////////////////////////
	protected override void NetPhaseDone()
	{
		StartCoroutine(CoroutineDisplayAfterPhaseModifiersAndCommit());
	}


	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.OnPhaseAdvanceTapped()
	//
	///////////////////////////////////////////////////////////////////////////
	protected override void OnPhaseAdvanceTapped()
	{
		base.OnPhaseAdvanceTapped();
	
		if ( !InteractionManager.Instance.GetInputEnabled() || !_allowAdvance || GameController.Instance.LocalPlayer.IsCastingLoreCard )
			return;
		
		if( (_orderedUnits.Count >= GetTotalMoveableUnits()) )
		{
			StartCoroutine(CoroutineDisplayAfterPhaseModifiersAndCommit());
		}
		else
		{
            ShowSkipWarning();
		}
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.PausePhase()
	//
	///////////////////////////////////////////////////////////////////////////
	public override void PausePhase()
	{
		base.PausePhase();
		OnSelectNothing();
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.ResumePhase()
	//
	///////////////////////////////////////////////////////////////////////////
	public override void ResumePhase()
	{
		base.ResumePhase();

		if (_gameController.CurrentPlayer.IsAI == false)
		{
			UnitController selectedUnit = _gameController.SelectedUnit;
			if (selectedUnit == null)
			{
				OnSelectNothing();
			}
			else
			{
				SelectUnit(selectedUnit);
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.FocusOnNextUnitNotMovedIfAble()
	//
	///////////////////////////////////////////////////////////////////////////
	protected virtual void FocusOnNextUnitNotMovedIfAble()
	{
		HexBoard.UnselectHex();
		HexBoard.ClearHighlights();

		if (_orderedUnits.Count < _activatedUnits.Count)
		{
			UnitController unitToSelect = FindNextUnitNotMoved(_gameController.SelectedUnit);
			if (unitToSelect == null)
			{
				return;
			}
			StartCoroutine(CoroutineSelectUnitAndFocusCam(unitToSelect, 0.6f));
		}
		else
		{
			UpdatePhaseProgress();
		}
	}

    protected virtual void OnSkipConfirmed()
    {
        HideSkipWarning();
        StartCoroutine(CoroutineDisplayAfterPhaseModifiersAndCommit());
    }

    private void OnSkipCancelled()
    {
        HideSkipWarning();
    }

    protected virtual void ShowSkipWarning()
    {
        _gameUI.PhaseArea.ShowSkipWarning(  Localization.Get("UI_SkipMovement"));
        _gameUI.PhaseArea.SkipConfirmed -= OnSkipConfirmed;
        _gameUI.PhaseArea.SkipCancelled -= OnSkipCancelled;
        _gameUI.PhaseArea.SkipConfirmed += OnSkipConfirmed;
        _gameUI.PhaseArea.SkipCancelled += OnSkipCancelled;
    }

    protected void HideSkipWarning()
    {
        _gameUI.PhaseArea.HideSkipWarning();
        _gameUI.PhaseArea.SkipConfirmed -= OnSkipConfirmed;
        _gameUI.PhaseArea.SkipCancelled -= OnSkipCancelled;
    }


	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.CoroutineSelectUnitAndFocusCam()
	//
	///////////////////////////////////////////////////////////////////////////
	protected IEnumerator CoroutineSelectUnitAndFocusCam(UnitController unit, float zoomPercent)
	{
		yield return null;
		SelectUnit(unit);
		CameraController.Instance.AnimateFocusWorldPositionTo(unit.transform.position, zoomPercent);
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.OnSelectedHex()
	//
	///////////////////////////////////////////////////////////////////////////
	protected override void OnSelectedHex(HexController hexController)
	{
		base.OnSelectedHex(hexController);
		AudioController.Play(SoundHookID.UI_Button);
		HexData hexData = hexController.Data;
		if (hexData.CurrentUnit != null)
		{
			OnSelectedUnit(hexData.CurrentUnit);
		}
		else
		{
			if (_gameController.CurrentPlayer.IsEnemyToLocalPlayer == true)
			{
				return;
			}

			if (_pendingUnit == null)
			{
				return;
			}

			if (! _pendingMoves.Contains(hexController))
			{
				OnSelectNothing();
			}
			else if (_pendingDestination == hexController)
			{
				if (_phaseStartLocations[_pendingUnit] == hexController && _pendingUnit.CanMove() == true)
				{
					SetUnitSlept(_pendingUnit);
				}
				else
				{
					TryMoveUnit(_pendingUnit, _pendingDestination);
				}
			}
			else if (_pendingUnit.CanMove() == true)
			{
				SetPendingMove(hexController);
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.SetPendingMove()
	//
	///////////////////////////////////////////////////////////////////////////
	protected void SetPendingMove(HexController pendingHex)
	{
		_pendingDestination = pendingHex;
		if (_pendingUnit.CanShowRangeIndicators(pendingHex))
		{
			ShowInRangeEnemiesForUnit(_pendingUnit);
		}
		else
		{
			ShowInRangeEnemiesForUnit(null);
		}
		HexBoard.ShowDestinationHex(pendingHex, HexDestination.DestinationType.Movement);
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.ResetPendingMove()
	//
	///////////////////////////////////////////////////////////////////////////
	protected void ResetPendingMove()
	{
		_pendingDestination = null;
		ShowInRangeEnemiesForUnit(null);
		HexBoard.HideDestinationHex();
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.TryMoveUnit()
	//
	///////////////////////////////////////////////////////////////////////////
	protected void TryMoveUnit(UnitController unit, HexController toHex)
	{
		if (MoveUnitToHex(unit, toHex) == true)
		{
			AddUnitOrdered(unit);
		}
		else
		{
			DeselectUnit();
		}
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.OnSelectedUnit()
	//
	///////////////////////////////////////////////////////////////////////////
	protected override void OnSelectedUnit(UnitController unitComp)
	{
		base.OnSelectedUnit(unitComp);
		if(unitComp == null )
		{
			return;
		}

		if(_gameController.CurrentPlayer.IsEnemyToLocalPlayer == true )
		{
			_gameController.SelectUnit(unitComp);
		}
		else if (unitComp == _pendingUnit && unitComp.IsActivated == true && _orderedUnits.Contains(_pendingUnit) == false)
		{
			if( _pendingDestination == _pendingUnit.CurrentHex )
			{
				SetUnitSlept(unitComp);
			}
			else
			{
				SetPendingMove(unitComp.CurrentHex);
			}
		}
		else
		{
			SelectUnit(unitComp);
		}
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.RegisterEvents()
	//
	///////////////////////////////////////////////////////////////////////////
	protected override void RegisterEvents()
	{
		base.RegisterEvents();
		_gameUI.SelectionArea.ActiveUnitQueue.UnitSelected += OnUnitQueueItemSelected;
	}

	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.UnregisterEvents()
	//
	///////////////////////////////////////////////////////////////////////////
	protected override void UnregisterEvents()
	{
		_gameUI.SelectionArea.ActiveUnitQueue.UnitSelected -= OnUnitQueueItemSelected;
		base.UnregisterEvents();
	}

	#region Selection
	///////////////////////////////////////////////////////////////////////////
	//
	// PhaseMove.OnSelectNothing()
	//
	///////////////////////////////////////////////////////////////////////////
	protected override void OnSelectNothing()
	{
		base.OnSelectNothing();
		DeselectUnit();
	}
	#endregion

    protected virtual void InitializeUnitCollections()
	{
		_activatedUnits = new List<UnitController>();
		ICollection<UnitController> unitCollection = UnitManager.FindUnits( ( UnitController unit )=> { return ( unit != null && unit.UnitData.IsDead == false && unit.UnitData.PlayerID == GameController.Instance.CurrentPlayer.Data.ID && unit.IsActivated == true ); } );
		_activatedUnits.AddRangeSafe(unitCollection);
		_activatedUnits.Sort(UnitController.SortListBasedOnCamera());

		_orderedUnits.Clear();
		foreach (UnitController unit in _activatedUnits)
		{
			if (unit == null)
			{
				continue;
			}
			if (unit.CurrentHex != unit.TurnStartHex || ! unit.CanMove())
			{
				AddUnitOrdered(unit);
			}
		}
	}

	#region Pending Unit
    private void UpdateUnitQueue()
	{
		if(_gameController.CurrentPlayer.IsEnemyToLocalPlayer == true )
		{
			_gameUI.SelectionArea.LoadUnitQueue(null);
		}
		else
        {
            List<UnitController> unmovedUnits = new List<UnitController>();
            foreach (UnitController unit in _activatedUnits)
            {
                if (unit == null)
                {
                    continue;
                }
                if (unit == _pendingUnit || _orderedUnits.Contains(unit) == true)
                {
                    continue;
                }
                unmovedUnits.Add(unit);
            }
            _gameUI.SelectionArea.LoadUnitQueue(unmovedUnits);
        }
	}

	public void RemoveUnitFromOrderedUnits(UnitController unitToRemove)
	{
		_orderedUnits.Remove(unitToRemove);
		SetUnitNotMoved(unitToRemove);
	}

	private void SetUnitSlept(UnitController unitToCancel)
	{
		SetUnitNotMoved(unitToCancel);
		ResetPendingMove();
		AddUnitOrdered(unitToCancel);
		if (MoveUnitToHex(unitToCancel, _phaseStartLocations[unitToCancel]))
		{
			HexBoard.SelectHex(_phaseStartLocations[unitToCancel]);
		}
		FocusOnNextUnitNotMovedIfAble();
		HighlightHexesForMove(unitToCancel);
	}

	private void OnUnitQueueItemSelected(UnitController unitToSelect)
	{
		SelectUnit(unitToSelect);
		CameraController.Instance.AnimateFocusWorldPositionTo(unitToSelect.transform.position);
	}

	protected void SelectUnit(UnitController newSelection)
	{
		if (newSelection == null)
		{
			return;
		}
		if (! _gameController.SelectUnit(newSelection))
		{
			return;
		}
		if(_gameController.CurrentPlayer.IsEnemyToLocalPlayer == true )
		{
			return;
		}

		if (_pendingUnit != null && _pendingUnit != newSelection)
		{
			ResetPendingMove();
			UnregisterModifierListener(_pendingUnit);
		}

		UnitData newSelectionData = newSelection.UnitData;
		if(newSelectionData == null)
		{
			return;
		}

		AudioController.Play(newSelection.UnitSounds.HookUnitSelect);
		_pendingUnit = newSelection;

        UpdateUnitQueue();

		HexBoard.HideDestinationHex();
		newSelection.SetUnitSelected(true);
		RegisterModifierListener(newSelection);
		HighlightHexesForMove(newSelection);
	}

	private void DeselectUnit()
	{
		UnregisterModifierListener(_pendingUnit);
		_gameController.DeselectCurrentUnit(true);
		if(_gameController.CurrentPlayer.IsEnemyToLocalPlayer == true )
		{
			return;
		}
		UnitMovementDone(_pendingUnit);

        UpdateUnitQueue();
		ShowInRangeEnemiesForUnit(null);
		HighlightHexesForActivatableUnits(GetUnitsNotYetMoved());
	}

	private void ShowInRangeEnemiesForUnit(UnitController movingUnit)
	{
		if (movingUnit == null || movingUnit.UnitData.IsRanged == false)
		{
			foreach (var item in _rangeHexes.Values)
			{
				if (item.IsVisible)
				{
					item.Hide();
					_rangedTargetPool.Enqueue(item);
				}
			}
			_rangeHexes.Clear();
		}
		else
		{
			HashSet<HexController> attackableHexes = PhaseAttack.FindAttackableHexes(movingUnit, _pendingDestination);
			UnitController unit = null;
			UnitSingleEffectsSpawn unitSpawn = null;
			EffectBillboardTexture target = null;
			Vector3 tempPos;
			List<HexController> toRemove = new List<HexController>(_rangeHexes.Keys);
			foreach (HexController hex in attackableHexes)
			{
				unit = hex.Data.CurrentUnit;
				if (unit == null)
				{
					continue;
				}
				unitSpawn = unit.GetComponentInChildren<UnitSingleEffectsSpawn>();
				if (unitSpawn == null)
				{
					continue;
				}
				if (_rangeHexes.ContainsKey(hex))
				{
					toRemove.Remove(hex);
				}
				else
				{
                    if (_rangedTargetPool.Count > 0)
                    {
                        target = _rangedTargetPool.Dequeue();
                    }
                    else
                    {
                        target = CreateRangeIndicator();
                    }
					tempPos = unit.transform.position;
					tempPos.y = unitSpawn.SpecialParticleSpawn.position.y;
					target.transform.position = tempPos;
					_rangeHexes.Add(hex, target);
					target.Show();
				}
			}

			foreach (HexController hex in toRemove)
			{
				target = _rangeHexes[hex];
				target.Hide();
				_rangedTargetPool.Enqueue(target);
				_rangeHexes.Remove(hex);
			}
			toRemove.Clear();

			StartCoroutine(Anchor2DController.Instance.CoroutineWaitFrameAndUpdateAnchors());
		}
	}

	private EffectBillboardTexture CreateRangeIndicator()
	{
		EffectBillboardTexture target = EffectFactory.Create(EffectType.RangeIndicator, Vector3.zero) as EffectBillboardTexture;
		if (target != null)
		{
			target.PixelWidth = 60;
			target.PixelHeight = 60;
			target.gameObject.name = "RangeIndicator(" + _rangeHexes.Count + ")";
		}
		return target;
	}

	private void UnitMovementDone(UnitController unitDoneMoving)
	{
		if (_pendingUnit == unitDoneMoving)
		{
			_pendingUnit = null;
			_pendingDestination = null;
			HexBoard.HideDestinationHex();
		}

		UnregisterModifierListener(unitDoneMoving);
		UpdatePhaseProgress();
	}

	private bool MoveUnitToHex(UnitController unitComp, HexController hexDestination)
	{
		if (unitComp.CanMove() == true && _pendingMoves.Contains(hexDestination))
		{
			HexBoard.UnselectHex();
			HexBoard.SetDestinationArrowVisible(false);

			ShowInRangeEnemiesForUnit(null);
			HexBoard.ClearHighlights();

			NetworkMessageController.SendMessage( new NetMessageMove( unitComp.UID, HexBoard.GetNetIndex1D( hexDestination ) ) );

			PersistentGameObject.Instance.StartCoroutine( this.CoroutineNetMoveUnitToHex( unitComp.UID, HexBoard.GetNetIndex1D( hexDestination ) ) );

			return true;
		}
		return false;
	}

    public IEnumerator CoroutineNetMoveUnitToHex( uint unitID, uint hexIndex1D )
    {
        UnitController unitComp = UnitManager.FindUnitWithID( unitID );

        HexController hexDestination = HexBoard.GetHex( hexIndex1D );

        if( NetworkController.IsNetGameConnected )
        {
            ConsoleNGUI.Log( "NetMoveUnit: " + unitComp + " ToHex: " + hexDestination );
        }

        UnitActivation activation = unitComp.Activation;
        if (activation == null)
        {
            ConsoleNGUI.Log("PhaseMove.CoroutineNetMoveUnitToHex() - Unable to find unit activation " + unitComp);
            yield break;
        }

        UpdatePendingMoves(unitComp);
        activation.MovedDuringMovementPhase = (hexDestination != _phaseStartLocations[unitComp]);
        yield return (PersistentGameObject.Instance.StartCoroutine(CoroutineMoveUnitToHex(unitComp, hexDestination, new HashSet<HexController>(_pendingMoves))));
    }
	#endregion

	private IEnumerator CoroutineDisplayAfterPhaseModifiersAndCommit()
	{
		_allowAdvance = false;
		HexBoard.ClearHighlights();

		// So the UI can "clean up", for example the IconContainer
		if (Committing != null)
		{
			Committing(this);
			yield return null;
		}

		// Display the card
		yield return StartCoroutine(CoroutinePerformAfterPhaseModifiers());
		OnCommit();
	}

	private IEnumerator CoroutinePerformAfterPhaseModifiers()
	{
		ModifierAfterMovementPhase[] modsAfterMovement = GameController.Instance.CurrentPlayer.GetModifiersFast<ModifierAfterMovementPhase>();
		if (modsAfterMovement != null)
		{
			foreach (ModifierAfterMovementPhase toDisplay in modsAfterMovement)
			{
				yield return StartCoroutine(toDisplay.CoroutinePerform());
			}
		}
	}

	private IEnumerator CoroutineMoveUnitToHex(UnitController unitComp, HexController hexDestination, HashSet<HexController> pendingMoveHexes)
	{
		if (unitComp == null || hexDestination == null || unitComp.IsMoving == true)
		{
			yield break;
		}

		while( _IsMovingUnit )
		{
			yield return null;
		}

		_IsMovingUnit = true;

        yield return null;

        HexController startingHex = unitComp.CurrentHex;

        bool movementOverrided = false;

        _allowAdvance = false;
        if (movementOverrided == false)
        {
            bool ignoreMovementRules = unitComp.CanIgnoreMovementRules();

            HashSet<HexController> searchSpace = ignoreMovementRules
                                               ? new HashSet<HexController>(HexBoard.GetAllHexes().Where(hex => hex != null && hex.CanUnitEnter(unitComp)))
                                               : pendingMoveHexes;


            List<AStarNode> newPath = MovementLogic.GetPathFromHexToHex(unitComp.CurrentHex, hexDestination, searchSpace, ignoreMovementRules);
            if (!ignoreMovementRules && newPath == null)
            {
                DebugBehaviour.LogWarning("Unable to find a path with highlighted hexes, forcing a path will all hexes...");
                DebugBehaviour.Log(string.Format("Trying to move {0} from {1} to {2}", unitComp, unitComp.CurrentHex, hexDestination));
                searchSpace = new HashSet<HexController>(HexBoard.GetAllHexes());
                yield return null;
                newPath = MovementLogic.GetPathFromHexToHex(unitComp.CurrentHex, hexDestination, searchSpace, true);
            }

            if (newPath == null)
            {
                DebugBehaviour.LogError("Unable to find a path will all hexes.  Are there any enterable hexes?");
                _IsMovingUnit = false;
                yield break;
            }

            if (newPath.Count > 0)
            {
                if (_gameController.CurrentPlayer != _gameController.LocalPlayer) // offsets animation delay
                {
                    yield return PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineAnimateFocusWorldPositionTo(unitComp.transform.position, 0.7f));

                    Coroutine movementCoroutine = PersistentGameObject.Instance.StartCoroutine(unitComp.CoroutineMoveUnit(newPath));

                    PersistentGameObject.Instance.StartCoroutine(CameraController.Instance.CoroutineTrackUnit(unitComp));

                    yield return movementCoroutine;
                }
                else
                {
                    yield return StartCoroutine(unitComp.CoroutineMoveUnit(newPath));

                    if (!CameraController.Instance.IsPointCloseToMiddleOfFrame(hexDestination.transform.position))
                    {
                        CameraController.Instance.AnimateFocusWorldPositionTo(hexDestination.transform.position);
                    }
                }

                yield return null;
            }

            // just in case not done for any reason
            while (unitComp.IsMoving == true)
            {
                yield return null;
            }
        }


        bool isSelected = (unitComp == _pendingUnit);
        UnitMovementDone(unitComp);

        _IsMovingUnit = false;
        _allowAdvance = true;
        if (isSelected == true && _gameController.CurrentPlayer == _gameController.LocalPlayer)
        {
            if (startingHex == hexDestination)
            {
                yield return new WaitForSeconds(0.1f);
            }

            FocusOnNextUnitNotMovedIfAble();
        }
    }

	protected void HighlightHexesForActivatableUnits(HashSet<UnitController> units)
	{
		UnitActivation unitActivation = null;
		foreach (UnitController unit in units)
		{
			unitActivation = unit.Activation;
			if (unitActivation != null)
			{
				if (_orderedUnits.Contains(unit))
				{
				}
				else
				{
					HexBoard.SetHighlight(unit.CurrentHex, HexBoard.HexHighlightType.Activated);
				}
			}
		}
	}

	protected void AddUnitOrdered(UnitController touchedUnit)
	{
		if (! _orderedUnits.Contains(touchedUnit))
		{
			_orderedUnits.Add(touchedUnit);
		}
		_pendingMoves.Clear();
		UpdatePhaseProgress();
		UpdateUnitQueue();
	}

	private void SetUnitNotMoved(UnitController unitNotMoved)
	{
		UnitActivation unitActivation = unitNotMoved.Activation;
		if (unitActivation != null)
		{
			unitActivation.MovedDuringMovementPhase = false;
		}
		UpdatePhaseProgress();
	}

	private void RegisterModifierListener(UnitController unitToListen)
	{
		UnregisterModifierListener(unitToListen);
		if (unitToListen != null)
		{
			unitToListen.ModifiersChanged += HandleSelectedUnitModifiersChanged;
		}
	}

	private void UnregisterModifierListener(UnitController unitToStopListen)
	{
		if (unitToStopListen != null)
		{
			unitToStopListen.ModifiersChanged -= HandleSelectedUnitModifiersChanged;
		}
	}

	private void HandleSelectedUnitModifiersChanged(IModifierTarget targetUnit)
	{
		UnitController pendingUnit = _gameController.SelectedUnit;
		if (pendingUnit != null && pendingUnit.IsMoving == false)
		{
			HighlightHexesForMove(_gameController.SelectedUnit);
		}
	}

	public override void UpdatePhaseProgress()
	{
		_gameUI.PhaseArea.SetPhaseProgress(this, GetPhaseProgressPercent());
			
		GameController.Instance.CurrentPlayer.CheckLoreCardAvailability();
		ShowDefensiveLoreNotification();
	}

    protected override float GetPhaseProgressPercent()
    {
        return Mathf.Clamp01((float)_orderedUnits.Count / (float)GetTotalMoveableUnits());
    }

	protected int GetTotalMoveableUnits()
	{
		int movableUnits = 0;
		UnitActivation unitActivation = null;
		foreach (UnitController unit in _activatedUnits)
		{
			if (unit == null)
			{
				continue;
			}
			unitActivation = unit.Activation;
			if (unitActivation == null)
			{
				DebugBehaviour.Log("We were told that this unit was activated, but the unit doesn't have an activated component!");
			}
			else
			{
				if (MovementLogic.HasMove(unit))
				{
					movableUnits++;
				}
			}
		}
		return movableUnits;
	}

	private UnitController FindNextUnitNotMoved(UnitController selectedUnit)
	{
		if (selectedUnit == null)
		{
			return null;
		}
		_activatedUnits.Sort(UnitController.SortListBasedOnCamera());

		int startingIndex = 0;
		if (_activatedUnits.Contains(selectedUnit))
		{
			startingIndex = _activatedUnits.IndexOf(selectedUnit) + 1;
		}

		UnitController unit = null;
		UnitActivation unitActivation = null;
		for (int i = 0; i < _activatedUnits.Count; i++, startingIndex++)
		{
			if (startingIndex >= _activatedUnits.Count)
			{
				startingIndex -= _activatedUnits.Count;
			}
			unit = _activatedUnits[startingIndex];
			if (unit == null)
			{
				continue;
			}
			unitActivation = unit.Activation;
			if (unitActivation.MovedDuringMovementPhase == false && _orderedUnits.Contains(unit) == false)
			{
				return unit;
			}
		}
		return null;
	}

	protected virtual void HighlightHexesForMove(UnitController unitToMove)
	{
		StartCoroutine(CoroutineHighlightHexesForMove(unitToMove));
	}

	protected virtual IEnumerator CoroutineHighlightHexesForMove(UnitController unitToMove)
	{
		HexBoard.ClearHighlights();
		if (unitToMove.IsActivated && ! _orderedUnits.Contains(unitToMove))
		{
			UpdatePendingMoves(unitToMove);
			HexBoard.SetHighlights(_pendingMoves, HexBoard.HexHighlightType.Move);

			// This doesn't get set by SetHighlights.
			if (unitToMove.IsActivated)
			{
				HexBoard.SetHighlight(unitToMove.CurrentHex, HexBoard.HexHighlightType.Activated);
			}
		}
		else
		{
			_pendingMoves.Clear();
			HexBoard.SetHighlight(unitToMove.CurrentHex, HexBoard.HexHighlightType.Disabled);
		}
		HighlightHexesForActivatableUnits(GetUnitsNotYetMoved());

		yield return null;
	}

	protected virtual HashSet<UnitController> GetUnitsNotYetMoved()
	{
		HashSet<UnitController> unitsNotYetMoved = new HashSet<UnitController>();
		UnitActivation unitActivation = null;
		foreach (UnitController unit in _activatedUnits)
		{
			if (unit == null)
			{
				continue;
			}
			unitActivation = unit.Activation;
			if (unitActivation == null)
			{
				DebugBehaviour.Log("We were told that this unit was activated, but the unit doesn't have an activated component!");
			}
			else
			{
				if (unitActivation.MovedDuringMovementPhase == false || _orderedUnits.Contains(unit))
				{
					unitsNotYetMoved.Add(unit);
				}
			}
		}
		return unitsNotYetMoved;
	}

	protected override void AIBeginPhase()
	{
		StartCoroutine(CoroutineOrderUnits());
	}

	private void UpdatePendingMoves(UnitController unitToMove)
	{
		_pendingMoves = MovementLogic.GetPotentialMoveHexesForUnit(unitToMove, _phaseStartLocations[unitToMove], unitToMove.GetMovementValue());
		_pendingMoves.Add(_phaseStartLocations[unitToMove]);
	}

	private IEnumerator CoroutineOrderUnits()
	{
		yield return StartCoroutine(_curWC.CoroutineBeginMovePhaseLogic());
		if (AIBaseLogic.CurrentOrders != null && AIBaseLogic.CurrentOrders.AllOrders != null)
		{
			yield return StartCoroutine(AIMovePhaseLogic.CoroutinePerformPhase());

			foreach (AIOrders.UnitOrderAI order in AIBaseLogic.CurrentOrders.AllOrders)
			{
				_orderedUnits.Add(order.UnitToMove);
			}

			if (Committing != null)
			{
				Committing(this);
				yield return null;
			}

			yield return StartCoroutine(CoroutinePerformAfterPhaseModifiers());

			yield return StartCoroutine(CoroutineTryPlayAdhocLoreCard());
		}
		else
		{
			yield return StartCoroutine(CoroutinePerformAfterPhaseModifiers());

			yield return new WaitForSeconds(2f);
		}

		yield return StartCoroutine(_curWC.CoroutineEndMovePhaseLogic());
		yield return new WaitForSeconds(1f);
		OnCommit();
	}

	public override void ForcePhaseEnd()
	{
		OnCommit();
	}
}
