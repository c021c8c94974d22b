using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// [FENVIBEXAlliance] Core game phase: End of Turn.
/// </summary>
public class PhaseEndTurn : PhaseBase 
{
	#region Constants
	// Exported constant value, do not change.
	public const string kPhaseIcon = "PhaseAttack";

	// Private constants
	private const string kNameLocKey = "UI_PhaseName_NextPlayer";

	#endregion

	#region Data members
	/// <summary>
	/// Set while the end-turn coroutine runs so that a tap on the advance button cannot commit the
	/// phase halfway through.
	/// </summary>
	private bool _processingPhase = false;
	protected bool _networkTurnOver = false;
	#endregion
	
	#region Properties
	/// <summary>
	/// Written from outside this class (the network handler is not shown here), and only polled by
	/// CoroutineWaitForEndTurn, which clears it again once the wait ends.
	/// </summary>
	public bool IsNetworkTurnOver
	{
		get { return _networkTurnOver; }
		set { DebugBehaviour.Log(string.Format("IsNetworkTurnOver: {0} -> {1}", _networkTurnOver, value)); _networkTurnOver = value; }		
	}
	#endregion
	
	#region Initialization
	public override void BeginPhase()
	{
		// Cache required game object components
		_gameController = GameController.Instance;
		_gameUI = GameUIManager.Instance;
		
		RegisterEvents();

		_gameUI.PhaseArea.LoadPhase( this );

		_processingPhase = true;
		// This coroutine ends by calling OnCommit itself, so the phase advances without any player
		// input unless the game is over.
		StartCoroutine( CoroutineProcessEndTurn() );
	}

	protected override void AIBeginPhase()
	{
		AIBaseLogic.CurrentOrders.Reset();
	}
	#endregion

	#region Phase Flow
	protected override void OnCommit()
	{
		base.OnCommit();
		
		// Stops the end-turn and network wait coroutines so that a forced or early commit cannot
		// run the rest of the turn flow a second time.
		StopAllCoroutines();

		// Cleanup leftover dead units (can happen when player advances phase too fast) then encroachment in progress
		CleanupDeadUnits();

		InteractionManager.Instance.SetInputEnabled( true );

		// Input is turned back on before the transition because CoroutineProcessEndTurn disabled
		// it and may have been stopped before restoring it.
		_gameController.TransitionToPhase<PhaseLore>();
	}

	protected override void OnPhaseAdvanceTapped()
	{
		// Taps are ignored until CoroutineProcessEndTurn has cleared the flag, which happens just
		// before it commits.
		if( _processingPhase )
		{
			return;
		}
		base.OnPhaseAdvanceTapped();

		OnCommit();
	}

	// -------------------------------------------------------------------------
	// EndTurn network sync
	// -------------------------------------------------------------------------
	public IEnumerator CoroutineWaitForEndTurn()
	{
		if( NetworkController.IsNetGameConnected )
		{
			// Send the end turn message.
			NetworkMessageController.SendMessage( new NetMessageEndTurn(), resetLocalTimer: true );

			_gameUI.EnemyArea.SetThinkingAnimationVisible( true, true );

			// Remote client will send the remote flag so we know we can move onto our next turn.
			while( !_networkTurnOver )
			{
				yield return null;
			}

			// Set the turn over flag back so that we don't skip this next time.
			_networkTurnOver = false;

			// Hide waiting indicator.
			DebugBehaviour.Log( "Finished end turn wait for: " + this );
			_gameUI.EnemyArea.SetThinkingAnimationVisible( false, false );
		}
	}
	#endregion

	#region End Turn Flow
	private IEnumerator CoroutineProcessEndTurn()
	{
		// Incremented before anything else, so the later first-turn checks in PhaseLore (TurnCount
		// <= 1) see the value already advanced.
		_gameController.TurnCount++;

		PlayerController curPlayer = _gameController.CurrentPlayer;
		PlayerController nextPlayer = _gameController.GetNextPlayer();

		// Generic first thing we do for an AI player.
		if( curPlayer.IsAI )
		{
			AIBeginPhase();
		}

		// End Turn Housekeeping.
		if( _gameUI.LoreArea.IsExpanded )
		{
			_gameUI.LoreArea.HideExpandedView();
		}

		// New "Pass & Play" mode requires the enemy lore area to be visible
		if( GameController.Instance.CurrentMission.IsPassAndPlay )
		{
			GameUIManager.Instance.LoreArea.AnimateLoreVisibility( false );
		}

		// Disable inputs
		InteractionManager.Instance.SetInputEnabled( false );

		_gameController.SelectUnit( null );
		_gameUI.SelectionArea.LoadUnitQueue( null );

		if( curPlayer.IsLocalPlayer )
		{
			// Initialize the lore mulligan state
			curPlayer.CheckLoreCardAvailability();
			_gameUI.LoreArea.LoadPlayer( curPlayer );
		}

		// Hide scroll button when there's clearly no option to switch to the other player
		_gameUI.PhaseArea.AdvanceGraphicLocked = !_gameController.CurrentMission.IsPassAndPlay;

		// Player scores turn.
		yield return StartCoroutine( CoroutineScoreTurn( curPlayer, nextPlayer ) );

		// Check game over
		if( this._gameController != null && this._gameController.IsGameOver )
		{
			// On game over the phase neither hands over nor commits, and input stays disabled.
			yield break;
		}

		// NPC Move Phase.
		if( NPCWanderController.Instance != null )
		{
			yield return StartCoroutine( NPCWanderController.Instance.CoroutineWanderNPCs() );
		}

		// Discard player command card (if unused this round)
		DiscardUsedCommandCard();
		
		// Activations are removed before TurnStartHex is stored, so the next round begins with no
		// leftover activation components.
		RemoveAllActivationsFromCurrentPlayerUnits();
		
		// NOTE: Do not do after the win condition logic as it will prevent the turn history for units from generating correctly
		ResetUnitPositions( UnitManager.FindUnits( (UnitController unit) =>
		{
			return ( unit != null && unit.UnitData != null && !unit.UnitData.IsDead );
		} ) );

		// Reset whether player retreated
		curPlayer.PlayerHadUnitRetreatThisRound = false;

		// Load remote player cards
		if( nextPlayer == _gameController.LocalPlayer )
		{
			_gameUI.LoreArea.LoadPlayer( nextPlayer );
			// The local player is about to act, so the advance graphic is unlocked again after it
			// was locked earlier for non-pass-and-play games.
			_gameUI.PhaseArea.AdvanceGraphicLocked = false;
		}

		// Update lore bar
		_gameUI.SetLoreQtyForPlayer( nextPlayer );

		// Prepare new player dialog
		_gameUI.DialogNewPlayer.ShowNewPlayer( nextPlayer, _gameController.CurrentMission.IsPassAndPlay );

		// Increase Round, increment Player
		_gameController.EndTurn();

		// Show New Player Dialog
		if( _gameController.CurrentMission.IsPassAndPlay )
		{
			yield return StartCoroutine( _gameUI.DialogNewPlayer.CoroutineWaitForInput() );
		}
		else
		{
			yield return new WaitForSeconds( 1.5f );
		}

		// hide new player dialog
		_gameUI.DialogNewPlayer.HideDialog();

		yield return new WaitForSeconds( 1.5f );

		_processingPhase = false;

		OnCommit();
	}

	private void DiscardUsedCommandCard()
	{
		if( _gameController.PlayedCommandCard == null )
		{
			return;
		}
		// The played card is reset in every case; only exhaustible cards are then marked
		// exhausted, and a non-exhaustible Forfeit card unexhausts all of the player's command
		// cards instead.
		_gameController.PlayedCommandCard.ResetToStartValues();
		if( _gameController.PlayedCommandCard.CanBeExhausted )
		{
			_gameController.PlayedCommandCard.IsExhausted = true;
		}
		else if( _gameController.PlayedCommandCard.TypeID == CommandCardType.CC_Forfeit )
		{
			_gameController.CurrentPlayer.UnexhaustCommandCards();
		}
		// Cleared so that the next end of turn does not discard the same card again.
		_gameController.PlayedCommandCard = null;
	}

	public static void ResetUnitPositions( HashSet<UnitController> units )
	{
		if( units == null )
		{
			return;
		}

		foreach( UnitController curUnit in units )
		{
			if( curUnit == null )
			{
				continue;
			}
			// Do NOT clear the highlights here. Basic-move set when Encroachment is enabled need to persist

			// Store the hex the unit is on at turn end (for turn history and to reset positions each round)
			curUnit.TurnStartHex = curUnit.CurrentHex;
		}
	}


	public static void RemoveAllActivationsFromCurrentPlayerUnits()
	{
		HashSet<UnitController> units = GameController.Instance.CurrentPlayer.GetAllUnits();
		// NPC units found by the current player are included so their activations are removed as
		// well.
		FENVIBEXTools.AddRangeSafe( units, GameController.Instance.CurrentPlayer.FindNPCUnits() );

		UnitActivation activation = null;
		foreach( UnitController curUnit in units )
		{
			if( curUnit == null )
			{
				continue;
			}

			activation = curUnit.Activation;

			if( activation != null )
			{
				// Destroy is deferred by Unity until the end of the frame, so curUnit.Activation
				// can still be non-null later in this same frame.
				GameObject.Destroy( activation );
			}
		}
	}
	

	// -------------------------------------------------------------------------
	// End of Turn Objective Scoring.
	// -------------------------------------------------------------------------
	private IEnumerator CoroutineScoreTurn( PlayerController curPlayer, PlayerController nextPlayer )
	{
		int currentPlayerId = curPlayer.Data.ID;
		WinConditionBase curWinCondition = _gameController.CurrentMission.GetWinConditionForPlayerID( currentPlayerId );
		WinConditionBase nextWinCondition = _gameController.CurrentMission.GetWinConditionForPlayerID( nextPlayer.Data.ID );
		// With no win condition for the current player, the scoreboard, camera move, scoring and
		// CheckGameOver are all skipped.
		if( curWinCondition == null )
		{
			yield break;
		}

		// Update scoreboard
		_gameController.UpdateScoreboard();
		yield return new WaitForSeconds( 0.5f );

		yield return StartCoroutine( CameraController.Instance.CoroutineAnimateToStartPosition( GameController.Instance.LocalPlayer ) );

		// End-of-round scoring
		if( curWinCondition.ScoresOnPlayerId( currentPlayerId ) )
		{
			yield return StartCoroutine( curWinCondition.CoroutineScoreTurn() );
		}

		// Both players' win conditions are asked whether they score on the current player's turn,
		// so an opponent's objective can also score now. nextWinCondition is not null-checked.
		if( nextWinCondition.ScoresOnPlayerId( currentPlayerId ) )
		{
			yield return StartCoroutine( nextWinCondition.CoroutineScoreTurn() );
		}

		GameController.Instance.CheckGameOver();
	}

	private void CleanupDeadUnits()
	{
		// includeInactive catches dead units whose objects were already disabled.
		UnitController[] units = GameController.Instance.UnitsParentTransform.GetComponentsInChildren<UnitController>( includeInactive:true );
		if( units != null )
		{
			for( int i = 0; i < units.Length; ++i )
			{
				if( units[i] == null )
				{
					continue;
				}

				if( units[i].UnitData.IsDead )
				{
					GameObject.Destroy( units[i].gameObject );
				}
			}		
		}
	}

	public override void ForcePhaseEnd()
	{
		OnCommit();
	}

	#endregion
}
