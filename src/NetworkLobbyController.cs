/*
 * Sets up the multiplayer lobby screen from saved preferences and responds to TNet channel events.
 * Initialize reads gold, faction and name from PlayerPrefs, builds the local LobbyPlayer and
 * registers its slot, then branches on the static lobby type. AI and pass-and-play build their UI
 * at once, and host restores the last played map. Join builds nothing here: OnNetworkJoinChannel
 * fills the enemy slot and calls InitializeJoinUI once the channel's player list is known. When
 * the opponent leaves, the enemy is cleared and the current map index is applied again.
 */
using System;
using System.Collections;
using System.Text;
using TNet;
using UnityEngine;


public class NetworkLobbyController : NetworkLobbyControllerBase
{
    public override void Initialize()
    {
        base.Initialize();

        // Gold falls back to kDefaultGold when nothing has been saved yet.
        int goldValue = PlayerPrefs.GetInt(kKeyGoldValue, kDefaultGold);
        SetNewGoldValue(goldValue);
        // The faction is stored as its integer value and cast back, defaulting to Daqan.
        Faction faction = (Faction)PlayerPrefs.GetInt(kKeyPlayerFaction, (int)Faction.Daqan);
        string defaultName = PlayerPrefs.GetString(kKeyPlayerName, kDefaultName);
        
        SetExpansion1(IAPController.UnlockedDLC1);
        // The local player takes its id from NetworkController and carries the current unit unlock
        // packet.
        _playerUser = new LobbyPlayer(NetworkController.PlayerId, defaultName, false, faction, GameUnlocks.GetUnitUnlockPacket());
        LobbyUI.PlayerSlotUser.LoadSlot(_playerUser);
        // Only the local slot is made editable for name and faction.
        LobbyUI.PlayerSlotUser.SetNameEditable(true);
        LobbyUI.PlayerSlotUser.SetFactionChangeable(true);
        RegisterSlot(LobbyUI.PlayerSlotUser);

        switch (NetworkLobbyControllerBase.LobbyType)
        {
            case NetworkLobbyControllerBase.NetworkLobbyType.AI:
                {
                    InitializeAIUI();
                }
                break;
            case NetworkLobbyControllerBase.NetworkLobbyType.Host:
                {
                    NetworkController.PlayerName = defaultName;
                    // The saved index is clamped before use, so an index outside the current map
                    // range never reaches NetMapIndexChanged.
                    int lastPlayedMap = ClampMapIndex(PlayerPrefs.GetInt(kKeyLastPlayedMap, 0));
                    NetMapIndexChanged(lastPlayedMap);
                    InitializeHostUI();
                }
                break;
            // Join is finished later, in OnNetworkJoinChannel, once the other player is known.
            case NetworkLobbyControllerBase.NetworkLobbyType.Join:
                break;
            case NetworkLobbyControllerBase.NetworkLobbyType.PassAndPlay:
                {
                    InitializePassAndPlayUI();
                }
                break;
            default:
                break;
        }
        TransitionController.Instance.HideTransition(0.5f);
        return;
    }

    protected override IEnumerator CoroutineDisconnectFromLobby(bool isHosting)
    {
        NetworkController.Disconnect();
        // Waits one frame at a time until the controller reports the connection closed, so callers
        // yielding on this coroutine resume only after disconnection.
        while (NetworkController.IsConnected)
        {
            yield return null;
        }
        yield break;
    }

    protected override void InitializeJoinUI()
    {
        string defaultName = PlayerPrefs.GetString(kKeyPlayerName, kDefaultName);
        NetworkController.PlayerName = defaultName;
        base.InitializeJoinUI();
    }

    #region TNet Events
    
    private void OnNetworkJoinChannel(bool success, string message)
    {
        DebugBehaviour.Log("OnNetworkJoinChannel NetworkLobbyController");
        if (!success)
        {
            DebugBehaviour.Log("Unable to join channel: " + message);
            LeaveLobby();
        }
        DebugBehaviour.Log("Players Count: " + NetworkController.Players.Count);
        // With exactly one entry in the list, that entry is taken as the opponent and loaded into
        // the enemy slot with the Daqan faction, and only then is the join UI built.
        if (NetworkController.Players.Count == 1)
        {
            TNet.Player otherPalyer = NetworkController.Players[0];
            if (otherPalyer == null)
            {
                DebugBehaviour.LogWarning("Other player is null!!!");
            }
            else
            {
                _playerEnemy = new LobbyPlayer(otherPalyer.id, otherPalyer.name, false, Faction.Daqan);
                LobbyUI.PlayerSlotEnemy.LoadSlot(_playerEnemy);
                InitializeJoinUI();
            }
        }
    }

    private void OnNetworkPlayerLeave(TNet.Player otherPlayer)
    {
        AudioController.Play(SoundHookID.Effect_Multiplayer_OpponentLeave);
        EnemyLeft();
        // Clamps and re-applies the current map index once the opponent is gone.
        NetMapIndexChanged(ClampMapIndex(_curMapIndex));
    }
    
    #endregion
}
