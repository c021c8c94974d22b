/*
 * Implements MatchmakingService over Prime31's Google Play Games wrappers. Start subscribes the
 * handlers below and signs in. StartMatchMakingUI opens the player selector, signing in first if
 * needed, and room events record the room and participant ids. OnRoomConnected finds the opponent
 * and elects a host by comparing ids. The host waits for TNet, raises ReadyToCreateChannelPassword
 * and later sends the channel id as text; the peer parses it in OnMessageReceived and raises
 * ReadyToJoinChannelWithPassword. _inProgress marks an active flow, and failure or leave events
 * clear it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Prime31;

using System;
using System.Text;

public class GooglePlayMatchmakingService : MatchmakingService {

	private bool _isHost = false;
	private string _matchId = null;
	/// <summary>
	/// True while a matchmaking or invitation flow is active; OnInvitationReceived uses it to
	/// ignore invitations that arrive during one.
	/// </summary>
	private bool _inProgress;
	private string _roomId;
	private string _localParticipantId;
	private string _currentInvitationId;
	private string _opponentParticipantId;
	
	/// <summary>
	/// Set when matchmaking was requested before sign-in, so OnAuthSuccess resumes
	/// StartMatchMakingUI instead of checking for a launch invitation.
	/// </summary>
	private bool _lazyAuthentication = false;
	
	public void Start()
	{
		//Event registering.
		Debug.Log("Awake: Authenticating with Google Play using Prime31 !");
		// Each handler is removed before it is added, so running Start again leaves one
		// subscription per event; removing a handler that is not attached does nothing.
		GPGManager.authenticationSucceededEvent -= OnAuthSuccess;
		GPGManager.authenticationFailedEvent -= OnAuthFailure;
		GPGMultiplayerManager.onRoomCreatedEvent -= OnRoomCreated;
		GPGMultiplayerManager.onInvitationReceivedEvent -= OnInvitationReceived;
		GPGMultiplayerManager.onWaitingRoomCompletedEvent -= OnWaitingRoomCompleted;
		GPGMultiplayerManager.onRealTimeMessageReceivedEvent -= OnMessageReceived;
		GPGMultiplayerManager.onRoomConnectingEvent -= OnConnectingEvent;
		GPGMultiplayerManager.onInvitationRemovedEvent -= OnInvitationRemovedEvent;
		GPGMultiplayerManager.onRoomConnectedEvent -= OnRoomConnected;
		
		GPGMultiplayerManager.onInvitationInboxCompletedEvent -= OnInvitatiInboxCompletedEvent;
		GPGMultiplayerManager.onInvitePlayersCompletedEvent -= OnInvitePlayersCompletedEvent;
		GPGMultiplayerManager.onJoinedRoomEvent -= OnJoinedRoomEvent;
		GPGMultiplayerManager.onLeftRoomEvent -= OnLeftRoomEvent;
		GPGMultiplayerManager.onPeerJoinedEvent -= OnPeerJoinedEvent;
		
		GPGManager.authenticationSucceededEvent += OnAuthSuccess;
		GPGManager.authenticationFailedEvent += OnAuthFailure;
		GPGMultiplayerManager.onRoomCreatedEvent += OnRoomCreated;
		GPGMultiplayerManager.onInvitationReceivedEvent += OnInvitationReceived;
		GPGMultiplayerManager.onWaitingRoomCompletedEvent += OnWaitingRoomCompleted;
		GPGMultiplayerManager.onRealTimeMessageReceivedEvent += OnMessageReceived;
		GPGMultiplayerManager.onRoomConnectingEvent += OnConnectingEvent;
		GPGMultiplayerManager.onInvitationRemovedEvent += OnInvitationRemovedEvent;
		GPGMultiplayerManager.onInvitationInboxCompletedEvent += OnInvitatiInboxCompletedEvent;
		GPGMultiplayerManager.onInvitePlayersCompletedEvent += OnInvitePlayersCompletedEvent;
		GPGMultiplayerManager.onJoinedRoomEvent += OnJoinedRoomEvent;
		GPGMultiplayerManager.onLeftRoomEvent += OnLeftRoomEvent;
		GPGMultiplayerManager.onPeerJoinedEvent += OnPeerJoinedEvent;
		
		GPGMultiplayerManager.onRoomConnectedEvent += OnRoomConnected;

		//Authentication
		Authenticate();
	}
	
	
	/// MATCHMAKING FUNCTIONS
	public override void StartMatchMakingUI()
	{
		// AUTHENTICATED ???
		if (!PlayGameServices.isSignedIn())
		{
			// Matchmaking resumes from OnAuthSuccess once sign-in finishes.
			_lazyAuthentication = true;
			Authenticate();	
		}
		else
		{
			// Host status is decided later, in OnRoomConnected, once both participants are known.
			_isHost = false;
			_inProgress = true;
			_roomId = null;
			GPGMultiplayer.showPlayerSelector(1, 1, 1); 
		}
	}

	IEnumerator CoroutineWaitAndDisplayWelcomeBack()
	{
		yield return new WaitForSeconds(3.0f);
		PlayGameServices.authenticate();
		PlayGameServices.setWelcomeBackToastSettings( GPGToastPlacement.TOP, 0 );
	}

	public override void ShowFriendInviteMatchmaking()
	{
		// Uses the invitation id stored by OnAuthSuccess.
		GPGMultiplayer.joinRoomWithInvitation(_currentInvitationId);
		GPGMultiplayer.showWaitingRoom(2); // ---> Launch waiting room activity
	}

	public override bool isHost()
	{
		return _isHost;
	}
    
	public override bool InProgress()
	{
		return _inProgress;
	}

	public override void Disconnect()
	{
		// Local state is reset first, so it is cleared even when leaveRoom throws below.
		_inProgress = false;
		_isHost = false;
		_roomId = null;

		// Caused a service not connected error if Google Services is not connected ...
		try
		{
			GPGMultiplayer.leaveRoom();	
		}
		catch(AndroidJavaException)
		{
			Debug.Log("Google Services is not connected, let's leave the room.");
		}
	}

	public override void Authenticate()
	{
		Debug.Log("Authenticate called !");
		PlayGameServices.authenticate(); // ---> Check in Android Studio (Pop-up to authenticate)
	}

	public override string PlayerName()
	{
		// Returns null while no player is signed in.
		if (PlayGameServices.isSignedIn()) {
			GPGPlayerInfo playerInfo = PlayGameServices.getLocalPlayerInfo();
			return playerInfo.name;
		}
		return null;
	}

	public override void disableInvitation()
	{
		GPGMultiplayerManager.onInvitationReceivedEvent -= OnInvitationReceived;
	}

	public override void enableInvitation()
	{
		// Removing before adding keeps at most one subscription however often this is called.
		GPGMultiplayerManager.onInvitationReceivedEvent -= OnInvitationReceived;
		GPGMultiplayerManager.onInvitationReceivedEvent += OnInvitationReceived;
	}

	/// AUTHENTIFICATION 

	public void OnAuthSuccess( string userId )
	{
		DebugBehaviour.Log("AUTHENTICATION SUCCESS !!!");
		if(_lazyAuthentication)
		{
			_lazyAuthentication = false;
			StartMatchMakingUI();
		}
		else
		{	
			// A null or empty id means there is no invitation; otherwise the id is stored and
			// InviteReceivedEvent is raised, which MatchmakingController handles by calling
			// ShowFriendInviteMatchmaking.
			String invitationId = PlayGameServices.getLaunchInvitation();
			if(invitationId == null)
			{
				Debug.Log("INVITATION is null");
			}
			else if(invitationId == String.Empty)
			{
				Debug.Log("INVITATION is empty string");
			}
			else
			{
				Debug.Log("INVITATION ID: " + invitationId);
				_currentInvitationId = invitationId;
				_inProgress = true;
				InviteReceivedEvent();
			}
		}
	}

	public void OnAuthFailure ( string userId )
	{
		
	}

	/// ###### ROOM MANAGEMENT

	public void OnRoomCreated(GPGRoom room, GPGRoomUpdateStatus status)
	{
		_localParticipantId = GPGMultiplayer.getCurrentPlayerParticipantId();

		Debug.Log("Room Creator ID: " + room.creatorId);
		Debug.Log("Local participant ID: " + _localParticipantId);
		Debug.Log("Room Status: " + status);
		GPGMultiplayer.showWaitingRoom(2);
	}

	public void OnRoomConnected(GPGRoom room, GPGRoomUpdateStatus status)
	{
		_localParticipantId = GPGMultiplayer.getCurrentPlayerParticipantId();
		_roomId = room.roomId;

		Debug.Log("Room Creator ID: " + room.creatorId);
		Debug.Log("Local participant ID: " + _localParticipantId);
		Debug.Log("Room Status: " + status);

		//Find the opponent's participant ID
		List<GPGMultiplayerParticipant> participants = GPGMultiplayer.getParticipants(true);
		Debug.Log("Participant Count: " + participants.Count);
		
		// With one participant listed it is taken as the opponent; with two, the one whose id
		// differs from the local id.
		if(participants.Count == 1)
		{
			_opponentParticipantId = participants[0].participantId;
			Debug.Log("Found participant with ID: " + _opponentParticipantId);
		}
		else if(participants.Count == 2)
		{
			for (int i = 0; i < 2; i++)
			{
				if(participants[i].participantId != _localParticipantId)
				{
					_opponentParticipantId = participants[i].participantId;
					Debug.Log("Found participant with ID: " + _opponentParticipantId);
				}
			}
		}
		else
		{
			Debug.Log("Wrong number of participants.");
		}

		Debug.Log("Opponent Joined : " + _opponentParticipantId);
		_localParticipantId = GPGMultiplayer.getCurrentPlayerParticipantId();

		//Sort ID's to find out who is the host.
		if(String.Compare(_localParticipantId, _opponentParticipantId) > 0)
		{
			Debug.Log("We are the hosts !");
			_isHost = true;
		}
		else
		{
			Debug.Log("We are not the hosts !");
			_isHost = false;
		}

		//Host is creating the channel and sending the ID to the peer.
		if(_isHost)
		{
			Debug.Log("Creating tnet channel with password");

			// The password is local id followed by opponent id, e.g. "p2p1"; the joining peer
			// builds opponent plus local, which gives the same "p2p1".
			StartCoroutine(CoroutineCheckConnectionAndCreateChannel(_localParticipantId+_opponentParticipantId));
		}
	}

	public void OnInvitationReceived(string invitationId)
	{
		Debug.Log("Prime31 Testing: Received Invitation.");
		// An invitation arriving while a flow is active is only logged.
		if(!_inProgress)
		{
			_inProgress = true;
			GPGMultiplayer.showInvitationInbox();
		}

	}

	void OnConnectingEvent(GPGRoom room)
	{
		_roomId = room.roomId;
		Debug.Log("Prime31 : Participant connecting to room !");
	}

	public void OnWaitingRoomCompleted( bool success )
	{
		if(success)
		{
			Debug.Log("All players in the room let's greet them.");
		}
		else
		{
			Debug.Log("Prime31 Test: player didn't join the room");
			// A waiting room closed without success ends the current flow.
			_inProgress = false;
		}
	}


	/// INVITATION

	public void OnPeerJoinedEvent( string participantId)
	{
	}

	//For host : wait for connection
	public IEnumerator CoroutineCheckConnectionAndCreateChannel(string password)
	{
		DebugBehaviour.Log("In Coroutine CheckConnectionAndCreateChannel");
		// Polls once per frame with no timeout until TNet reports a connection.
		while(!TNManager.isConnected)
		{
			DebugBehaviour.Log("TNManager not connected !");
			yield return null;
		}
		ReadyToCreateChannelPassword(password);
	}
	
	public override void SendChannelInfoToPeers()
	{
		// The channel id travels as decimal ASCII text, and OnMessageReceived reads it back as
		// UTF-8, which decodes ASCII digits the same way.
		GPGMultiplayer.sendReliableRealtimeMessageToAll(System.Text.Encoding.ASCII.GetBytes(TNManager.channelID.ToString()));
	}

	public void OnMessageReceived(string playerId, byte[] data)
	{
          Debug.Log("Prime31 Test: Received channel Id:"+(System.Text.Encoding.UTF8.GetString(data)) + " from ID: "+playerId);
			_opponentParticipantId = playerId;
			_localParticipantId = GPGMultiplayer.getCurrentPlayerParticipantId();

		// Every received message is treated as a channel id; Int32.Parse throws FormatException on
		// text that is not an integer.
		int channelID = Int32.Parse(System.Text.Encoding.UTF8.GetString(data));
		StartCoroutine(CoruotineJoinLobbyFromGooglePlay(channelID));
	}

	public IEnumerator CoruotineJoinLobbyFromGooglePlay(int channelId)
	{
		// Waits for TNet, sets the local player name for NetworkController, then joins with the
		// mirrored password.
		while(!TNManager.isConnected)
		{
			yield return null;
		}
		// Assign local playerName
		GPGPlayerInfo localPlayer = PlayGameServices.getLocalPlayerInfo();
		string localPlayerAlias = localPlayer.name;
		NetworkController.PlayerName = localPlayerAlias;

		Debug.Log("Joining TNet channel with password");
		ReadyToJoinChannelWithPassword (channelId, _opponentParticipantId + _localParticipantId);
	}

	public void OnInvitationRemovedEvent( string id )
	{
		_inProgress = false;
		Debug.Log("Prime31 Test: onInvitationRemovedEvent");
	}


	public void OnWaitingRoomCompletedEvent( bool success )
	{
		if(!success)
		{
			_inProgress = false;
		}
		Debug.Log("Prime31 Test: onWaitingRoomCompletedEvent");
	}

	public void OnInvitatiInboxCompletedEvent(bool success )
	{
		Debug.Log("Prime31 Test: onInvitationInboxCompletedEvent");
		if(success)
		{
			Debug.Log("Room Joint");
			// On success InviteReceivedEvent leads, through MatchmakingController, to
			// ShowFriendInviteMatchmaking.
			InviteReceivedEvent();
		}
		else
		{
			_inProgress = false;
		}
	}

	public void OnInvitePlayersCompletedEvent( bool success )
	{
		if(success)
		{
			Debug.Log("Prime31 Test: onInvitePlayersCompletedEvent");
			GPGMultiplayer.showWaitingRoom(2);
		}
		else
		{
			_inProgress = false;
		}
	}

	public void OnJoinedRoomEvent( GPGRoom room, GPGRoomUpdateStatus status)
	{
		_roomId = room.roomId;
		Debug.Log("Prime31 Test: onInvitePlayersCompletedEvent");
	}

	public void OnLeftRoomEvent()
	{
		_inProgress = false;
		Debug.Log("Prime31 Test: onLeftRoomEvent");
	}
}
