/*
 * Runs the online lobby browser: it resolves IP addresses, connects to the first lobby server TNet
 * knows about and shows that server's channels as list items. Initialize starts IP resolution, and
 * the static flags set by OnResolveIPs release CoroutineWaitForResolveIP, which either returns to
 * the skirmish panel or subscribes ConnectToRemoteServer to lobby changes. After connecting,
 * OnNetworkConnect installs RefreshChannels as the channel-list handler, and Update asks for the
 * list again every 2.5 seconds. Each response is split into open and playing channels, sorted by
 * the chosen comparator and rebuilt as items. Hosting, joining and matchmaker password events each
 * create or join a two-player channel, and OnNetworkJoinChannel starts the lobby transition.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using TNet;
using UnityEngine;

public class NetworkOnlineLobbyBrowser : NetworkLobbyBrowserBase
{
    /// <summary>
    /// Every item instance GetLobby has created, kept so ClearLobbies can unhook and destroy them.
    /// </summary>
    private TNet.List<NetworkChannelListItem> _usedLobbies = new TNet.List<NetworkChannelListItem>();
    /// <summary>
    /// Open and playing partitions of _lobbies, rebuilt from scratch on every refresh.
    /// </summary>
    private TNet.List<NetworkChannelList.Entry> _openLobbies = new TNet.List<NetworkChannelList.Entry>();
    private TNet.List<NetworkChannelList.Entry> _playingLobbies = new TNet.List<NetworkChannelList.Entry>();
    /// <summary>
    /// Latest channel list received from the server, replaced whole by each response.
    /// </summary>
    private TNet.List<NetworkChannelList.Entry> _lobbies;
    /// <summary>
    /// Comparator applied to both partitions; Initialize starts with ordering by gold.
    /// </summary>
    private TNet.List<NetworkChannelList.Entry>.CompareFunc _comparator;
    /// <summary>
    /// Seconds between channel-list requests sent from Update.
    /// </summary>
    private const float kRefreshOffsetRate = 2.5f;
    private float _nextRefreshUpdate = 0.0f;
    public UIGrid LayoutLobbies;
    public GameObject PrefabLobbyUI;
    public MainMenuController mainMenu;
    public GameObject ButtonGameCenterLobby;
    public GameObject ButtonGooglePlayLobby;
    public UILabel LblUserCount;
    public GameObject LobbyPanel;
    /// <summary>
    /// Static because OnResolveIPs is static; ResetBrowser sets it true and the resolve callback
    /// clears it, which ends the wait loop.
    /// </summary>
    private static bool _isWaitingForRemoteServerQuery = false;
    /// <summary>
    /// Taken from Tools.isExternalIPReliable; it gates polling in Update and decides whether the
    /// browser stays open.
    /// </summary>
    private static bool _canResolveRemoteServer = false;
    
    
    public override void Initialize()
    {
        SetConnectionDialogVisibility(true);
        ClearLobbies();
        // ResetBrowser must run before ResolveIPs because it sets the waiting flag to true; run
        // after the callback, it would leave the coroutine waiting with nothing to clear the flag.
        ResetBrowser();
        DebugBehaviour.Log("Network online lobby enabled");
        Tools.ResolveIPs(OnResolveIPs);
        StartCoroutine(CoroutineWaitForResolveIP());
        HideLobbyPanel();
        _comparator = NetworkChannelList.CompareByGold;
        DebugBehaviour.Log("Creating Lobby client using TCP");
        // Subscribing here and again in the coroutine is harmless because RegisterLobbyChange
        // removes any earlier handler first.
        RegisterLobbyChange();
        MatchmakingServiceFactory.Instance.MatchFound += OnMatchFound;
        MatchmakingServiceFactory.Instance.ReadyToJoinChannelWithPassword += JoinChannelWithPassword;
        MatchmakingServiceFactory.Instance.ReadyToCreateChannelPassword += CreateChannelWithPassword;
        MatchmakingServiceFactory.Instance.MatchmakerCancel += OnMatchMakerCancel;
        DebugBehaviour.Log("Getting player name from matchmaking" + MatchmakingServiceFactory.Instance.PlayerName());
        // The screen is kept awake while browsing, and Exit restores the system setting.
        NetworkController.ScreenTimeout = SleepTimeout.NeverSleep;
        ButtonGooglePlayLobby.gameObject.SetActive(true);
        return;
    }

    protected override void ResetBrowser()
    {
        _canResolveRemoteServer = false;
        _isWaitingForRemoteServerQuery = true;
        _nextRefreshUpdate = 0f;
        ClearLobbies();
        return;
    }

    protected override void Exit()
    {
        UnregisterLobbyChange();
        StopAllCoroutines();
        NetworkController.ScreenTimeout = SleepTimeout.SystemSetting;
        MatchmakingServiceFactory.Instance.MatchFound -= OnMatchFound;
        MatchmakingServiceFactory.Instance.ReadyToJoinChannelWithPassword -= JoinChannelWithPassword;
        MatchmakingServiceFactory.Instance.ReadyToCreateChannelPassword -= CreateChannelWithPassword;
        MatchmakingServiceFactory.Instance.MatchmakerCancel -= OnMatchMakerCancel;
        NetworkController.OnlineLobbyEnabled = false;
        return;
    }

    void Update()
    {
        // No channel list is requested until the external IP has been reported as reliable.
        if (!_canResolveRemoteServer)
        {
            return;
        }
        if (Time.time > _nextRefreshUpdate)
        {
            // Request the channels' list
            TNManager.client.BeginSend(TNet.Packet.RequestChannelList);
            TNManager.client.EndSend();
            // Schedules the next request, e.g. a send at time 10.0 allows the next one after 12.5;
            // the initial value of 0 makes the first eligible frame send at once.
            _nextRefreshUpdate = Time.time + kRefreshOffsetRate;
        }
    }

    void OnDestroy()
    {
        Exit();
    }
    
    private IEnumerator CoroutineWaitForResolveIP()
    {
        while (_isWaitingForRemoteServerQuery)
        {
            // Polls once a second, so the result is acted on up to a second after the callback.
            yield return new WaitForSeconds(1f);
        }
        _isWaitingForRemoteServerQuery = false;
        // An unreliable external IP sends the user back to the skirmish panel.
        if (!_canResolveRemoteServer)
        {
            BackToSkirmishPanel();
        }
        else
        {
            NetworkController.OnlineLobbyEnabled = true;
            RegisterLobbyChange();
        }
        yield break;
    }

    static void OnResolveIPs(IPAddress local, IPAddress external)
    {
        _canResolveRemoteServer = Tools.isExternalIPReliable;
        _isWaitingForRemoteServerQuery = false;
    }

    public void ConnectToRemoteServer()
    {
        // Runs on every lobby-list change and uses only the first known server.
        TNet.List<ServerList.Entry> lobbyEntries = TNLobbyClient.knownServers.list;
        DebugBehaviour.Log("Lobbies Count: " + lobbyEntries.Count);
        // Connects only while not connected; every later change goes to the else branch, which
        // syncs the dialog and lobby panel with the connection state.
        if ((lobbyEntries.Count >= 1) && !TNManager.isConnected)
        {
            ServerList.Entry first = (ServerList.Entry)lobbyEntries.Get(0);
            DebugBehaviour.Log("Entry : " + first.name + " endpoint: " + first.externalAddress);
            IPEndPoint ep = first.externalAddress;
            DebugBehaviour.Log("Connecting to the remote server");
            TNManager.Connect(ep.ToString());
        }
        else
        {
            DebugBehaviour.Log("Lobby Count: " + lobbyEntries.Count);
            DebugBehaviour.Log("Connected to the server : " + TNManager.isConnected);
            // If the TNManager could not connect to the lobby server, we keep showing the NetworkDialog
            if (!TNManager.isConnected)
            {
                SetConnectionDialogVisibility(true);
            }
            else
            {
                SetConnectionDialogVisibility(false);
            }
            if (TNManager.isConnected && lobbyEntries.Count >= 1)
            {
                ServerList.Entry first = (ServerList.Entry)lobbyEntries.Get(0);
                // Shows the first server's player count in the localized label text.
                LblUserCount.text = string.Format(Localization.Get("UI_Multiplayer_LobbyUser_Count"), first.playerCount.ToString());
                ShowLobbyPanel();
            }
        }
    }

    public void CompareUsingHost()
    {
        // Each ordering method sets both the shared ordering mode and the local comparator, then
        // rebuilds the items from the last received list.
        _comparator = NetworkChannelList.CompareByHost;
        NetworkChannelList.OrderingBy(NetworkChannelList.OrderBy.NAME);
        OrderChannels();
    }

    public void CompareUsingGold()
    {
        NetworkChannelList.OrderingBy(NetworkChannelList.OrderBy.GOLD);
        _comparator = NetworkChannelList.CompareByGold;
        OrderChannels();
    }

    public void CompareUsingMode()
    {
        NetworkChannelList.OrderingBy(NetworkChannelList.OrderBy.MODE);
        _comparator = NetworkChannelList.CompareByMode;
        OrderChannels();
    }

    public void CompareUsingBattlefield()
    {
        NetworkChannelList.OrderingBy(NetworkChannelList.OrderBy.BATTLE);
        _comparator = NetworkChannelList.CompareByBattlefield;
        OrderChannels();
    }

    /// <summary>
    /// Appends without clearing, so callers must empty both partitions first, as
    /// RebuildLobbyListItems does; any status other than open counts as playing.
    /// </summary>
    public void SplitLobbies(TNet.List<NetworkChannelList.Entry> entries)
    {
        foreach (NetworkChannelList.Entry l in entries)
        {
            if (l.data.Status == NetworkChannelData.STATUS_OPEN)
            {
                _openLobbies.Add(l);
            }
            else
            {
                _playingLobbies.Add(l);
            }
        }
    }

    private void SortLobbyList()
    {
        _openLobbies.Sort(this._comparator);
        _playingLobbies.Sort(this._comparator);
    }
    
    public void OrderChannels()
    {
        ClearLobbies();
        RebuildLobbyListItems();
    }

    /// <summary>
    /// Matches the TNet packet handler signature installed in OnNetworkConnect.
    /// </summary>
    public void RefreshChannels(Packet response, BinaryReader reader, IPEndPoint source)
    {
        NetworkChannelList channels = new NetworkChannelList();
        channels.ReadFrom(reader);
        _lobbies = channels.list;
        RebuildLobbyListItems();
        return;
    }

    private void RebuildLobbyListItems()
    {
        _openLobbies.Clear();
        _playingLobbies.Clear();
        SplitLobbies(_lobbies);
        SortLobbyList();
        ClearLobbies();
        // Print all the Channels/Lobbies available
        int sizeOpenList;
        // Open channels get indices 0 to n-1 and playing ones continue from n, e.g. 3 open and 2
        // playing yield 0, 1, 2 then 3 and 4, where index 3 reads playing entry 3 - 3 = 0.
        for (sizeOpenList = 0; sizeOpenList < _openLobbies.Count; sizeOpenList++)
        {
            NetworkChannelList.Entry entry = (NetworkChannelList.Entry)this._openLobbies.Get(sizeOpenList);
            NetworkChannelListItem item = GetLobby();
            item.Load(entry, sizeOpenList);
        }
        for(int i = sizeOpenList; i < (_playingLobbies.Count + sizeOpenList); i++)
        {
            NetworkChannelList.Entry entry = (NetworkChannelList.Entry)this._playingLobbies.Get(i - sizeOpenList);
            NetworkChannelListItem item = GetLobby();
            item.Load(entry, i);
        }
        // The grid is laid out once, after all items have been added.
        LayoutLobbies.Reposition();
        
    }

    public void BackToSkirmishPanel()
    {
        UnregisterLobbyChange();
        TNManager.Disconnect();
        mainMenu.ShowSkirmishPanel();
    }

    public void HostGame()
    {
        // If not connected, jump out
        if (!TNManager.isConnected)
        {
            // Hosting needs a live server connection, and the button does nothing while
            // matchmaking is running.
            return;
        }
        if (MatchmakingServiceFactory.Instance.InProgress())
        {
            Debug.Log("Matchmaking in progress button disabled.");
            return;
        }
        string playerName = PlayerPrefs.GetString(NetworkLobbyControllerBase.kKeyPlayerName, "PlayerName");
        NetworkController.PlayerName = playerName;
        UnregisterLobbyChange();
        _lobbyType = NetworkLobbyControllerBase.NetworkLobbyType.Host;
        // Creates a channel with a two-player limit and no password; the lobby transition starts
        // in OnNetworkJoinChannel.
        TNManager.CreateChannel(null, false, 2, null);
    }

    private void OnLobbyJoin(NetworkChannelListItem itemSelected)
    {
        // Build numbers are compared as exact strings; any difference shows a message and cancels
        // the join.
        if (!string.Equals(itemSelected.Model.data.BuildNumber, Version.BuildNumber))
        {
            // Show the popup
            try
            {
                // Parsing picks the message: local build 120 against a channel built with 125
                // gives the older-version text. Strings that differ but parse equal, such as "07"
                // and "7", show nothing yet still cancel.
                int buildNumber = int.Parse(Version.BuildNumber);
                int ownNumber = int.Parse(itemSelected.Model.data.BuildNumber);
                if (buildNumber < ownNumber)
                {
                    mainMenu.MessageDialog.Show(Localization.Get("UI_Multiplayer_VersionMismatch_OlderVersion"));
                }
                else if (buildNumber > ownNumber)
                {
                    mainMenu.MessageDialog.Show(Localization.Get("UI_Multiplayer_VersionMismatch_NewerVersion"));
                }
            }
            catch (FormatException)
            {
                // A non-numeric build number on either side falls back to the generic mismatch
                // message.
                mainMenu.MessageDialog.Show(Localization.Get("UI_Multiplayer_VersionMismatch_Message"));
            }
            return;
        }
        UnregisterLobbyChange();
        StartCoroutine(CoroutineShowConnectingDialog());
        string defaultName = PlayerPrefs.GetString(NetworkLobbyControllerBase.kKeyPlayerName, "PlayerName");
        // The matchmaking service's player name takes precedence over the saved one when it has
        // one.
        if (MatchmakingServiceFactory.Instance.PlayerName() != null)
        {
            defaultName = MatchmakingServiceFactory.Instance.PlayerName();
        }
        NetworkController.PlayerName = defaultName;
        _lobbyType = NetworkLobbyControllerBase.NetworkLobbyType.Join;
        // Joins the chosen channel by id with a two-player limit and no password.
        TNManager.JoinChannel(itemSelected.Model.id, (string)null, false, 2, null);
        return;
    }
    
    private void ClearLobbies()
    {
        NetworkChannelListItem c = null;
        for (int i = 0; i < this._usedLobbies.Count; i++)
        {
            c = this._usedLobbies[i];
            // Join is unhooked before destroying; Unity's Destroy takes effect later in the frame,
            // so SetActive hides the item at once.
            c.Join -= OnLobbyJoin;
            UnityEngine.Object.Destroy(c.gameObject);
            c.gameObject.SetActive(false);
        }
        _usedLobbies.Clear();
        return;
    }

    private NetworkChannelListItem GetLobby()
    {
        NetworkChannelListItem result = null;
        GameObject lobbyObject = NGUITools.AddChild(this.LayoutLobbies.gameObject, PrefabLobbyUI);
        result = lobbyObject.GetComponent<NetworkChannelListItem>();
        result.gameObject.SetActive(true);
        // Removing before adding keeps OnLobbyJoin subscribed only once per item.
        result.Join -= OnLobbyJoin;
        result.Join += OnLobbyJoin;
        _usedLobbies.Add(result);
        return result;
    }

    private void ShowLobbyPanel()
    {
        LobbyPanel.gameObject.SetActive(true);
    }

    private void HideLobbyPanel()
    {
        LobbyPanel.gameObject.SetActive(false);
    }

    public void ShowGameCenterMatchmaking()
    {
        MatchmakingServiceFactory.Instance.StartMatchMakingUI();
    }

    #region Matchmaking Events

    public void OnMatchMakerCancel()
    {
        DebugBehaviour.Log("Matchmaker CANCELLED !");
        // Reverses OnMatchFound by hiding the connecting dialog and showing the lobby panel again.
        SetConnectionDialogVisibility(false);
        ShowLobbyPanel();
    }

    public void FriendRequestControllerFinishedEvent()
    {
        DebugBehaviour.Log("Friend request controller is dismissed !");
    }

    public void PlayerConnectedEvent(string player)
    {
        DebugBehaviour.Log("Player " + player + " was connected !");
    }

    public void PlayerDisconnectedEvent(string player)
    {
        DebugBehaviour.Log("Player " + player + " was disconnected !");
    }

    public void PlayerConnectionFailedEvent(string player)
    {
        DebugBehaviour.Log("Player " + player + " failed to connect !");
    }

    public void JoinChannelWithPassword(int channelId, string password)
    {
        // Joins with the password supplied by the matchmaker, as a two-player join.
        StartCoroutine(CoroutineShowConnectingDialog());
        _lobbyType = NetworkLobbyControllerBase.NetworkLobbyType.Join;
        TNManager.JoinChannel(channelId, (string)null, false, 2, password);
    }

    public void CreateChannelWithPassword(string password)
    {
        UnregisterLobbyChange();
        _lobbyType = NetworkLobbyControllerBase.NetworkLobbyType.Host;
        // The transition starts when the channel is joined (OnNetworkJoinChannel), as for HostGame.
        TNManager.CreateChannel(null, false, 2, password);
    }

    protected override IEnumerator CoroutineTransitionToBlackAndLoadLobby()
    {
        yield return StartCoroutine(base.CoroutineTransitionToBlackAndLoadLobby());
        // ConnectionSuccess runs only after the base transition coroutine has finished.
        ConnectionSuccess(true);
    }

    public void OnMatchFound()
    {
        SetConnectionDialogVisibility(true);
        HideLobbyPanel();
    }

    #endregion

    #region TNet Events

    private void OnNetworkConnect(bool success, string error)
    {
        DebugBehaviour.Log("Connected to Server !");
        // The dialog is hidden whether or not the connection worked; on failure the lobby panel
        // stays hidden.
        SetConnectionDialogVisibility(false);
        if (!success)
        {
            return;
        }
        ShowLobbyPanel();
        // The handler is installed before the first request so that its response reaches
        // RefreshChannels.
        TNManager.SetPacketHandler(TNet.Packet.ResponseChannelList, RefreshChannels);
        TNManager.BeginSend(TNet.Packet.RequestChannelList);
        TNManager.EndSend();
        return;
    }

    private void OnNetworkDisconnect()
    {
        DebugBehaviour.Log("Network Disconnect !");
        SetConnectionDialogVisibility(true);
    }

    private void OnNetworkError()
    {
        DebugBehaviour.Log("Network ERROR !!");
    }
    
    private void OnNetworkJoinChannel(bool success, string error)
    {
        if (success)
        {
            // Invitations are turned off once a channel has been entered.
            MatchmakingServiceFactory.Instance.disableInvitation();
            DebugBehaviour.Log("Connected to Channel " + TNManager.channelID);
            StartCoroutine(CoroutineTransitionToBlackAndLoadLobby());
        }
        else
        {
            DebugBehaviour.Log("ERROR on Join Channel - " + error);
            SetConnectionDialogVisibility(false);
        }
        return;
    }
    
    void UnregisterLobbyChange()
    {
        TNLobbyClient.onChange -= ConnectToRemoteServer;
    }

    void RegisterLobbyChange()
    {
        // Removing first means repeated calls leave exactly one subscription.
        UnregisterLobbyChange();
        TNLobbyClient.onChange += ConnectToRemoteServer;
    }
    #endregion
}
