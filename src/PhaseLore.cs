using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// [FENVIBEXAlliance] Core game phase: Lore.
/// </summary>
public class PhaseLore : PhaseBase 
{
	// Exported constant value, do not change.
	public const string kPhaseIcon = "PhaseLore";
	
	// Private constants
	private const string kNameLocKey = "UI_PhaseName_Lore";
	
	// Data members
	private PlayerController _player = null;
	/// <summary>
	/// Stays false until the draw animation finishes, which keeps the progress at 0 so the phase
	/// cannot count as done early.
	/// </summary>
	private bool _phaseAnimDone = false;
	/// <summary>
	/// Sent to the opponent in OnCommit. It is 1 for a normal turn and set to 2 on the opening
	/// round, where two cards are drawn.
	/// </summary>
	private int _netNumCardsDrawn = 1;
	/// <summary>
	/// -1 means nothing was discarded. Otherwise it holds the hand index taken before the card is
	/// removed.
	/// </summary>
	private int _netDiscardHandIndex = -1;

	public override string PhaseSpriteIcon		{ get { return kPhaseIcon; } }

	#region Initialization
	private void Awake()
	{
		_phaseName = Localization.Get( kNameLocKey );
	}

	public override void BeginPhase()
	{
		base.BeginPhase();
		
		_player = _gameController.CurrentPlayer;

		HexBoard.ClearHighlights();

		if( _gameController.CurrentMission.IsPassAndPlay )
		{
			_gameUI.LoreArea.LoadPlayer( _player );
			GameUIManager.Instance.LoreArea.AnimateLoreVisibility( true );
		}

		// Disable phase advance during phase
		_gameUI.PhaseArea.SetAdvanceButtonGraphic( "PhaseAdvance/PhaseAdvance_Disabled" );

		// The lore deck is built only on the opening round, for whichever player begins this
		// phase.
		if( _gameController.RoundCount <= 0 )
		{
			_player.LoreDeck.CreateLoreDeckForPlayer( _player );
		}

		// Force start in position to show final # of lore cards and points.
		if( _gameController.CurrentPlayer.IsAI )
		{
			CameraController.Instance.AnimateToStartPosition( _gameController.LocalPlayer );

			AIBeginPhase();
		}
		else if( GameController.Instance.LocalPlayer != GameController.Instance.CurrentPlayer )
		{
			// The remote player's turn: this side only waits for the network phase-done message
			// and never draws locally.
			StartCoroutine( CoroutineWaitForNetworkPhaseDone() );
		}
		else
		{
			// Everybody needs to start generating lore now so
			NetworkMessageController.SendMessage( new NetMessageSyncPlayer( startLoreGen: true ), resetLocalTimer: true );

			// Make sure the animations are displaying the final results for this phase.
			CameraController.Instance.AnimateToStartPosition( _gameController.LocalPlayer );

			StartCoroutine( CoroutinePhaseProgress() );
		}
	}

	public override void EndPhase()
	{
		base.EndPhase();

		// Upkeep
		UpkeepStartingUnitPositions();
		
		// Unsubscribe from event
		_gameUI.LoreArea.LoreCardDiscarded -= OnLoreCardDiscarded;

		// Unselect unit - forces hex info display reset
		if( _player.IsAI )
		{
			OnSelectNothing();
		}
	}
	#endregion

	#region Phase Flow
	protected override void OnCommit()
	{
		base.OnCommit();

		// Only the acting local player reports draws and discards, so the remote side does not
		// echo the message back.
		if( _player.IsLocalPlayer )
		{
			NetworkMessageController.SendMessage( new NetMessagePhaseLore( _netNumCardsDrawn, 1, _netDiscardHandIndex ), resetLocalTimer: true );
		}

		_gameUI.NotificationArea.LoreNotification.Hide();
		_gameController.TransitionToPhase<PhaseCommand>();
	}
	#endregion
	
	#region Input Handling
	protected override void OnSelectedUnit( UnitController unitComp )
	{
		base.OnSelectedUnit( unitComp );
		
		if( unitComp == null )
		{
			return;
		}
		
		if( unitComp != _gameController.SelectedUnit )
		{
			_gameController.SelectUnit( unitComp );
		}
	}
	
	protected override void OnSelectedHex( HexController sourceObject )
	{
		OnSelectNothing();
	}
	
	protected override void OnSelectNothing()
	{
		base.OnSelectNothing();
		
		_gameController.SelectUnit( null );
	}

	#endregion
	
	#region Phase UI Updates
	protected override float GetPhaseProgressPercent()
	{
		if( _phaseAnimDone == false )
		{
			return 0f;
		}
		
		// 0.5 means the hand is over the limit and a discard is still owed; the phase counts as
		// done only at 1.
		if( GameController.Instance.CurrentPlayer.HasTooManyLoreCards )
		{
			return 0.5f;
		}
		return 1f;
	}
	
	public override void UpdatePhaseProgress()
	{
		if( IsPhaseDone() )
		{
			_gameUI.PhaseArea.SetAdvancePhaseGlowActive( true );
		}
		
		_gameUI.PhaseArea.SetAdvanceButtonGraphic( "PhaseAdvance/PhaseAdvance_Command" );
	}
	#endregion
	
	#region Input Event Handlers
	protected override void OnPhaseAdvanceTapped()
	{
		base.OnPhaseAdvanceTapped();
		
		PlayerController curPlayer = GameController.Instance.CurrentPlayer;
		// Committing is blocked while the hand is over the limit; the discard view opens instead.
		if( curPlayer.HasTooManyLoreCards )
		{
			// Show Lore Discard
			_gameUI.LoreArea.ShowExpandedView();
			return;
		}
		
		OnCommit();
	}

	protected override void NetPhaseDone()
	{
		_gameController.TransitionToPhase<PhaseCommand>();
	}
	#endregion
	
	#region Flow Helpers
	private IEnumerator CoroutinePhaseProgress()
	{
		yield return new WaitForSeconds( 1.0f );

		if( _gameController.RoundCount <= 0 )
		{
			CampaignData campaign = PersistentGameObject.Instance.GetComponent<CampaignData>();
			if( campaign != null && _player.IsLocalPlayer )
			{
				// On the opening round a local player with campaign data gets StartingLoreQty
				// lore. Everyone else gets 1, the same as a normal round.
				_player.Data.LoreCount += campaign.StartingLoreQty;
			}
			else
			{
				_player.Data.LoreCount += 1;
			}
			
			_gameUI.ShowLoreQtyChange( _player );
			
			yield return new WaitForSeconds( 1.5f );
			_gameUI.NotificationArea.TextNotification.ShowText( Localization.Get( "UI_GameNotification_NewLores" ) );

			_player.DrawLoreCardIntoHand();
			_player.DrawLoreCardIntoHand();
			_netNumCardsDrawn = 2;
		}
		else
		{
			_player.Data.LoreCount += 1;
			
			_gameUI.ShowLoreQtyChange( _player );
			
			// Pause briefly before drawing
			yield return new WaitForSeconds( 1.5f );
			
			LoreCardBase cardDrawn = _player.DrawLoreCardIntoHand();

			if( _player.IsLocalPlayer )
			{
				_gameUI.NotificationArea.LoreNotification.Show( cardDrawn, Localization.Get( "UI_GameNotification_NewLore" ), isLocalPlayer: true, bgFaction: _player.Data.Faction, autoDismiss: true);
			}
		}
		
		_phaseAnimDone = true;
		
		yield return new WaitForSeconds( 0.3f );
		
		// The discard handler is subscribed only after the cards reload, so no discard can be
		// handled before the hand view is current.
		yield return StartCoroutine( _gameUI.LoreArea.CoroutineReloadCards( _player ) );
		
		// Sub to discard event
		_gameUI.LoreArea.LoreCardDiscarded += OnLoreCardDiscarded;
		
		UpdatePhaseProgress();
		
		if( _player.HasTooManyLoreCards )
		{
			// LET PLAYER DECIDE IN TERMS OF HAND LIMIT!!!
			_gameUI.LoreArea.ShowExpandedView();
		}
	}
	
	private void OnNewLoreCardDialogDismissed()
	{
		// Show newly added card
		_gameUI.LoreArea.LoadPlayer( _player );

		// Together with the draw in this branch, this tops the first-turn hand up to two cards,
		// one per dialog dismissal.
		if( _gameController.TurnCount <= 1 && _gameController.CurrentPlayer.GetLoreHandQty() < 2 )
		{
			// Player draws two cards first turn
			LoreCardBase cardDrawn  = _player.LoreDeck.DrawLoreCard();
			_player.AddLoreCardToHand( cardDrawn );
			_gameUI.LoreArea.LoreDialogBig.ShowCard( cardDrawn, _player, GameUILoreDialog.LoreCardShowType.NewCardPlayer );
		}
		else
		{
			_gameUI.DialogDarkening.IsLocked = false;
			_gameUI.DialogDarkening.HideDarkening();
			
			PlayerController curPlayer = GameController.Instance.CurrentPlayer;
			if( curPlayer.HasTooManyLoreCards )
			{
				// Show lore discard area
				_gameUI.LoreArea.ShowExpandedView();
				// Subscribe to discard event
				_gameUI.LoreArea.LoreCardDiscarded += OnLoreCardDiscarded;
			}
			else
			{
				UpdatePhaseProgress();
			}
		}
	}
	
	private void OnLoreCardDiscarded( LoreCardBase discardedLoreCard )
	{
		TestFlightSDK.PassCheckpoint( "LoreCard Discarded: " + discardedLoreCard.ID );

		// The index is read before the discard, because the card is no longer in the hand
		// afterwards.
		_netDiscardHandIndex = _player.GetHandIndexForCard( discardedLoreCard );

		_player.DiscardLoreCardFromHand( discardedLoreCard );
		
		_gameUI.LoreArea.LoadPlayer( _player );
		
		UpdatePhaseProgress();
	}

	private void UpkeepStartingUnitPositions()
	{
		// Record unit positions for command card validation
		ResetUnitPositions( _gameController.GetPlayerForID( 0 ).GetAllUnits() );
		ResetUnitPositions( _gameController.GetPlayerForID( 1 ).GetAllUnits() );
	}

	private void ResetUnitPositions( HashSet<UnitController> units )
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
	#endregion

	#region AI Functions
	protected override void AIBeginPhase()
	{
		StartCoroutine( CoroutineAIUpkeepPhase() );
	}
	
	private IEnumerator CoroutineAIUpkeepPhase()
	{
		PlayerController aiPlayer = GameController.Instance.CurrentPlayer;

		// Uses TurnCount, not RoundCount as the human path does, so the AI deck is created and two
		// cards drawn only on the first or second turn.
		if( _gameController.TurnCount <= 1 )
		{
			// First turn AI player draws two cards AND +1 lore
			aiPlayer.LoreDeck.CreateLoreDeckForPlayer( aiPlayer );
			aiPlayer.DrawLoreCardIntoHand();
			aiPlayer.DrawLoreCardIntoHand();
			
			// Inc it's lore by one and show the change.
			aiPlayer.Data.LoreCount++;
			_gameUI.ShowLoreQtyChange( aiPlayer );			
		}
		else
		{
			// Inc it's lore by one and show the change.
			aiPlayer.Data.LoreCount++;
			_gameUI.ShowLoreQtyChange( aiPlayer );
			
			// Pause briefly before drawing
			yield return new WaitForSeconds( 1.5f );
			
			// Draw in a card. Could potentially discard but for now we'll just shift the cards over.
			// If lore hand was full when newly drawn card was added & added another to replace discard,
			// AI may be allowed to exceed lore hand cap in some cases.
			if( !aiPlayer.DebugLoreHandFull() )
			{
				// for AI, never discard an existing card in favor of a new draw. Discard ALWAYS happens in-game.
				aiPlayer.DrawLoreCardIntoHand();
			}

			// If somehow the lore hand is full - still only draw one card.
			if( aiPlayer.GetLoreHandQty() == 1 )
			{
				aiPlayer.DrawLoreCardIntoHand();
			}
		}
		
		yield return null;
		
		OnCommit();
	}
	#endregion

	public override void ForcePhaseEnd ()
	{
		// Only the local player's excess cards are discarded. One random card is dropped, which
		// may still leave the hand over the limit before the commit.
		PlayerController player = GameController.Instance.LocalPlayer;

		if( player == null )
		{
			return;
		}

		// HACK!! ONLY WORKING FOR LOCAL PLAYER
		if( player.HasTooManyLoreCards )
		{
			// Randomly discard
			LoreCardBase[] hand = player.GetLoreHand();
			if( hand != null )
			{
				LoreCardBase cardHack = FENVIBEXTools.GetRandomElement<LoreCardBase>( hand );
				if( cardHack != null )
				{
					OnLoreCardDiscarded( cardHack );
				}
			}
		}
			
		// Force phase to complete
		OnCommit();
	}
}
