using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// [FENVIBEXAlliance] Core game phase: Mobility.
/// </summary>
public class PhaseMobility : PhaseMove
{
	#region Phase Properties
	// Exported constant values, DO NOT CHANGE.
	public override string PhaseSpriteIcon 	{ get {	return "PhaseCombat"; } }
	#endregion

	#region Initialization
	public override void BeginPhase()
	{
		// Cache required game object components
		_gameController = GameController.Instance;
		_gameUI = GameUIManager.Instance;
		
		RegisterEvents();
		
		InitializeUnitCollections();
		InitializePhaseStartLocations();

		_gameController.CurrentPlayer.CheckLoreCardAvailability();

		StartCoroutine( CoroutineStartPhase() );
	}
	
	protected override void InitializeUnitCollections()
	{
		_activatedUnits = new List<UnitController>();
		
		bool isAI = GameController.Instance.CurrentPlayer.IsAI;

		IEnumerable<UnitController> units = _gameController.CurrentPlayer.GetAllUnits();
		if( units != null )
		{
			foreach( UnitController curUnit in units )
			{
				// Only units with Mobility that can still move take part. Human units are also
				// activated; AI units are only listed.
				if( curUnit.HasMobility && curUnit.CanMove() )
				{
					if( isAI == false )
					{
						curUnit.ActivateUnit();
					}
					
					_activatedUnits.Add( curUnit );
				}
			}
		}
	}
	#endregion

	#region Phase Flow
	protected override void HighlightHexesForMove( UnitController unitToMove )
	{
		if( unitToMove == null )
		{
			return;
		}

		HexBoard.ClearHighlights();
		
		// Only highlight hexes for Mobility units that have not yet taken their action (mop-up state, or is an NPC)
		if( _activatedUnits.Contains( unitToMove ) && !_orderedUnits.Contains( unitToMove ) )
		{
			// The move range is measured from where the unit stood at phase start, so several
			// moves in one phase cannot add up to more range.
			_pendingMoves = MovementLogic.GetPotentialMoveHexesForUnit( unitToMove, _phaseStartLocations[ unitToMove ], GetMobilityLevelForUnit( unitToMove ) );
			HexBoard.SetHighlights( _pendingMoves, HexBoard.HexHighlightType.Move );
		}
		else // has already moved
		{
			_pendingMoves.Clear();
			HexBoard.SetHighlight( unitToMove.CurrentHex, HexBoard.HexHighlightType.Disabled );
		}

		// Also need to highlight other mobile units that can still move!
		HighlightHexesForActivatableUnits( GetUnitsNotYetMoved() );

	}

	protected override void FocusOnNextUnitNotMovedIfAble()
	{
		HexBoard.UnselectHex();
		HexBoard.ClearHighlights();

		// still some mobile units that haven't moved (or declined to move)
		if( _orderedUnits.Count != _activatedUnits.Count )
		{
			// find unit that hasn't had action taken because we don't want to move ALL units
			// if a user declined to move any units entirely
			foreach( UnitController curUnit in _activatedUnits )
			{
				if( curUnit == null )
				{
					continue;
				}

				if( !_orderedUnits.Contains( curUnit ) )
				{
					StartCoroutine( CoroutineSelectUnitAndFocusCam( curUnit, 0.2f ) );
					break;
				}
			}
		}
		else
		{
			// phase done!
			UpdatePhaseProgress();
		}
	}

	protected override void ShowSkipWarning()
	{
		base.ShowSkipWarning();
		_gameUI.PhaseArea.LabelSkipWarning.text = Localization.Get( "UI_SkipMobility" );
	}


	protected override void OnSkipConfirmed()
	{
		// Skipping marks every remaining activated unit as ordered, which completes the phase
		// without moving them.
		foreach( UnitController unit in _activatedUnits )
		{
			if( unit == null )
			{
				continue;
			}

			if( !_orderedUnits.Contains( unit ) )
			{
				_orderedUnits.Add( unit );
			}
		}


		OnSelectNothing();

		UpdatePhaseProgress();
		HideSkipWarning();
	}
	
	
	protected override void OnCommit()
	{
		// The phase-done message is sent before the transition, so a waiting remote side can
		// follow along.
		SendNetPhaseDone();
		_gameUI.SelectionArea.LoadUnitQueue( null );
		_gameController.TransitionToPhase<PhaseEndTurn>();
	}


	protected override HashSet<UnitController> GetUnitsNotYetMoved()
	{
		HashSet<UnitController> notMoved = new HashSet<UnitController>();

		foreach( UnitController unit in _activatedUnits )
		{
			if( unit == null )
			{
				continue;
			}
			
			// is in the ordered units list...
			if( _orderedUnits.Contains( unit ) )
			{
				continue;
			}
			
			notMoved.Add( unit );
		}

		return notMoved;
	}

	#endregion
	
	#region AI Functions
	protected override void AIBeginPhase()
	{
		StartCoroutine( CoroutineAIMoveUnits() );
	}

	public static int GetMobilityLevelForUnit( UnitController unit )
	{
		ModifierMobility[] moveMods = unit.GetComponents<ModifierMobility>();
		// The sum of all ModifierMobility components, for example two modifiers of level 1 and 2
		// give 3. It is 0 when the unit has none.
		int mobility = 0;
		foreach( ModifierMobility mod in moveMods )
		{
			mobility += mod.MobilityLevel;
		}

		return mobility;
	}

	private IEnumerator CoroutineAIMoveUnits()
	{
		yield return StartCoroutine( AIMobilityPhaseLogic.CoroutinePerformPhase( _activatedUnits ) );
							

		OnCommit();
	}
	#endregion

	#region Flow Helpers
	protected IEnumerator CoroutineStartPhase()
	{
		if( _activatedUnits != null )
		{
			foreach( UnitController activatedUnit in _activatedUnits )
			{
				EffectFactory.Create( EffectType.Mobility, activatedUnit.transform.position );
			}

			AudioController.Play( SoundHookID.Ability_Mobility );
		}

		// AI
		if( _gameController.CurrentPlayer.IsAI )
		{
			AIBeginPhase();
			yield break;
		}

		// Net
		if( NetworkController.IsNetGameConnected )
		{
			// Only the acting local player in a networked, non-pass-and-play game announces the
			// phase. Every other case just waits for the network result.
			if( !_gameController.CurrentMission.IsPassAndPlay && _gameController.CurrentPlayer.IsLocalPlayer )
			{
				// For net games, the PhaseBegin message is only sent from the player that is actually doing the phase.
				NetworkMessageController.SendMessage( new NetMessagePhaseBegin( this.ToString() ), resetLocalTimer: true );
				NetworkMessageController.SendMessage( new NetMessageSyncPlayer( startLoreGen: true ), resetLocalTimer: true );
			}
			else
			{
				// Remote player (non-PnP mode) OR PLAYER IS IN PASS&PLAY MODE JUST GET THE FREAKING PHASE DONE.
				StartCoroutine( CoroutineWaitForNetworkPhaseDone() );
				yield break;
			}
		}
		
		if( _activatedUnits != null && _activatedUnits.Count > 0 )
		{
			// Let user know the phase is ready to move units
			InteractionManager.Instance.SetInputEnabled( true );
			// Only the first unit is focused; later units are selected through
			// FocusOnNextUnitNotMovedIfAble.
			UnitController firstMobileUnit = _activatedUnits[ 0 ];
			yield return StartCoroutine( CoroutineSelectUnitAndFocusCam( firstMobileUnit, 0.2f ) );
		}
		
		else // nothing to do, skip ahead
		{
			// With no mobile units the phase commits at once, which still sends phase done to the
			// network.
			OnCommit();
		}
	}
	#endregion	
}
