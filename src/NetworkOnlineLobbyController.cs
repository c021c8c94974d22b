/*
 * Online lobby controller. Initialize loads the saved gold, faction and name, builds the local
 * player's slot, and sets up the host or join UI. While hosting, every change to name, faction,
 * gold or map is copied into _channelData and serialized to TNManager.channelData, so the room
 * advertises its current settings. Disconnecting closes the channel for a host and leaves it for
 * everyone. Matchmaking is disconnected on cleanup and on destroy.
 */
using System.Collections;
using TNet;
using UnityEngine;

public class NetworkOnlineLobbyController : NetworkLobbyControllerBase
{
	#region Init

	private NetworkChannelData _channelData;
	
	public override void Initialize()
	{
		base.Initialize();
		
		// Each Initialize call builds fresh channel data; only the host writes it to the channel.
		_channelData = new NetworkChannelData(string.Empty);
		
		int playerGoldValue = PlayerPrefs.GetInt(kKeyGoldValue, kDefaultGold);
		SetNewGoldValue(playerGoldValue);
		
		Faction playerFaction = (Faction)PlayerPrefs.GetInt(kKeyPlayerFaction, (int)Faction.Daqan);
		string playerName = PlayerPrefs.GetString(kKeyPlayerName, kDefaultName);
		
		// A matchmaking session's name replaces the saved one, and name editing is then disabled.
		if (MatchmakingServiceFactory.Instance.InProgress())
		{
			playerName = MatchmakingServiceFactory.Instance.PlayerName();
		}
		NetworkController.PlayerName = playerName;
		
		bool isHosting = IsHosting();
		
		if (isHosting)
		{
			_channelData.PlayerName = playerName;
		}
		
		_playerUser = new LobbyPlayer(NetworkController.PlayerId, playerName, false, playerFaction, GameUnlocks.GetUnitUnlockPacket());
		LobbyUI.PlayerSlotUser.LoadSlot(_playerUser);
		LobbyUI.PlayerSlotUser.SetNameEditable(!MatchmakingServiceFactory.Instance.InProgress());
		LobbyUI.PlayerSlotUser.SetFactionChangeable(true);
		RegisterSlot(LobbyUI.PlayerSlotUser);


		// A joiner gets the start button. The host instead restores the last played map into both
		// the UI and the channel data.
		if (isHosting == false)
		{
			LobbyUI.TexStartButton.gameObject.SetActive(true);
		} else
		{
			int mapTypeIndex = PlayerPrefs.GetInt(kKeyLastPlayedMap, 0);
			NetMapIndexChanged(mapTypeIndex);
			_channelData.MissionTypeId = (Mission.TypeID)mapTypeIndex;
		}
		
		SetExpansion1(IAPController.UnlockedDLC1);
		
		// Always serialize the channel data to communicate with whatever other room types are listening
		SerializeChannelData();
		// Matchmaking peers are sent the channel info only after the channel data has been
		// serialized above.
		if (isHosting && MatchmakingServiceFactory.Instance.InProgress())
		{
			MatchmakingServiceFactory.Instance.SendChannelInfoToPeers();
		}
		
		if (isHosting)
		{
			// The saved map index is applied again, this time through ClampMapIndex, before the
			// host UI is built.
			NetMapIndexChanged(ClampMapIndex(PlayerPrefs.GetInt(kKeyLastPlayedMap, 0)));
			InitializeHostUI();
		}
		else
		{
			InitializeJoinUI();
		}
		
		TransitionController.Instance.HideTransition(0.5f);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Matchmaking is disconnected here as well as in CoroutinePerformServerCleanup.
		MatchmakingServiceFactory.Instance.Disconnect();
	}

	#endregion

	#region Server Ops

	protected override void ChangePlayerName(MenuUILobbySlot slotChanged, string newName)
	{
		DebugBehaviour.Log("PlayerSlotNameChanged: "+newName);
		NetworkController.PlayerName = newName;

		// Only the host regenerates the online game name and republishes the channel data.
		if (IsHosting())
		{
			// Regenerate the name for the game
			NetworkController.OnlineGameName = NetworkLobbyControllerBase.GenerateLobbyName(newName);
			
			_channelData.PlayerName = newName;
			SerializeChannelData();
		}
	}
	
	protected override void ChangePlayerFaction(MenuUILobbySlot player, Faction newFaction)
	{
		DebugBehaviour.Log("NetworkOnlineLobbyController.ChangePlayerFaction");
		base.ChangePlayerFaction(player, newFaction);

		if (IsHosting())
		{
			_channelData.PlayerFaction = newFaction;
			SerializeChannelData();
		}
	}
	
	#endregion

	#region Cleanup

	protected override IEnumerator CoroutinePerformServerCleanup()
	{
		MatchmakingServiceFactory.Instance.Disconnect();
		yield break;
	}

	#endregion

	#region Setup

	/// <summary>
	/// Set the gold value for players/server. Returns new value after validation
	/// </summary>
	protected override int SetNewGoldValue(int newGoldValue)
	{
		int goldValue = base.SetNewGoldValue(newGoldValue);
		
		DebugBehaviour.Log("Setting Gold: "+goldValue);
		
		if (IsHosting())
		{
			_channelData.Gold = goldValue;
			SerializeChannelData();
		}
		
		return goldValue;
	}
	
	protected override void ChangeMap(Mission.TypeID missionID)
	{
		base.ChangeMap(missionID);
		
		if (IsHosting())
		{
			_channelData.MissionTypeId = missionID;
			SerializeChannelData();
		}
	}
	
	protected override void ChangeLocalPlayerState(bool isReady)
	{
		base.ChangeLocalPlayerState(isReady);
		
		// Name editing follows the ready state only outside matchmaking; inside it the name stays
		// locked.
		if (!MatchmakingServiceFactory.Instance.InProgress())
		{
			LobbyUI.PlayerSlotUser.SetNameEditable(!isReady);
		}	
	}
	
	protected override void EndLobbyLink()
	{
		// Change the channel's status so we don't "match" in channel searches
		_channelData.Status = NetworkChannelData.STATUS_PLAYING;
		// This is written directly, so unlike SerializeChannelData it does not check IsHosting.
		TNManager.channelData = _channelData.Serialize();
	}
	
	#endregion

	#region Heartbeat

	protected override void SerializeChannelData()
	{
		// Only the host owns the channel data; for a joiner this is a no-op.
		if (IsHosting())
		{
			TNManager.channelData = _channelData.Serialize();
		}
	}
	
	protected override void InitializeHostUI()
	{
		// The lobby name comes from the local player's current name and is set before
		// base.InitializeHostUI runs.
		NetworkController.OnlineGameName = NetworkLobbyControllerBase.GenerateLobbyName(_playerUser.PlayerName);
		base.InitializeHostUI();
	}
	
	protected override void InitializeJoinUI()
	{
		// Must have at least the host to join
		if (NetworkController.Players.Count == 0)
		{
			LeaveLobby();
			return;
		}
		
		// With exactly one other player present, that player fills the enemy slot, with Daqan as
		// its faction.
		if (NetworkController.Players.Count == 1)
		{
			TNet.Player player = NetworkController.Players[0];
			_playerEnemy = new LobbyPlayer(player.id, player.name, false, Faction.Daqan);
			LobbyUI.PlayerSlotEnemy.LoadSlot(_playerEnemy);
		}
		base.InitializeJoinUI();
		TNManager.SyncPlayerData();
	}
	
	#endregion
	
	#region Disconnect
	
	protected override MainMenuController.TitleScreenMenu GetTitleScreenToReturnTo()
	{
		return MainMenuController.TitleScreenMenu.OnlineLobby;
	}
	
	protected override IEnumerator CoroutineDisconnectFromLobby(bool isHosting)
	{
		// Only the host closes the channel; host and joiner both leave it.
		if (isHosting)
		{
			NetworkController.CloseChannel();
		}
		NetworkController.LeaveChannel();
		yield break;
	}
	
	#endregion

	#region Network Events

	/// <summary>
	/// A host stays, plays a sound, frees the enemy slot and re-clamps the current map, but leaves
	/// too when matchmaking. A joiner leaves both the channel and the lobby.
	/// </summary>
	private void OnNetworkPlayerLeave(TNet.Player otherPlayer)
	{
		if (IsHosting())
		{
			AudioController.Play(SoundHookID.Effect_Multiplayer_OpponentLeave);
			EnemyLeft();
			NetMapIndexChanged(ClampMapIndex(_curMapIndex));
			
			if (MatchmakingServiceFactory.Instance.InProgress())
			{
				LeaveLobby();
			}
		} 
		else
		{
			// No longer game we can leave
			NetworkController.LeaveChannel();
			LeaveLobby();
		}
	}
	
	#endregion
}
