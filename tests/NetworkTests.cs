using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TNet;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Network play over the TNet stand-in's sockets on this machine (the other device is a second
/// connection from this process), and the store's flag.
/// </summary>
[Collection("Engine")]
public class NetworkTests : IDisposable
{
	private static readonly MethodInfo s_addComponent = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);

	private readonly string _saveFolder = Path.Combine(Path.GetTempPath(), "network-" + Guid.NewGuid().ToString("N"));
	private readonly System.Collections.Generic.List<GameClient> _clients = new System.Collections.Generic.List<GameClient>();

	public NetworkTests()
	{
		Engine.Reset();
		Engine.PersistentDataPath = _saveFolder;
		// The LAN lobby of this test only: a free UDP port, as no other program uses it.
		using (System.Net.Sockets.UdpClient free = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
		{
			LanLobby.port = ((System.Net.IPEndPoint)free.Client.LocalEndPoint).Port;
		}
	}

	public void Dispose()
	{
		Engine.Reset();
		foreach (GameClient client in _clients)
		{
			client.Disconnect();
		}
		TNManager.Disconnect();
		TNServerInstance.Stop();
		// The browser subscribes to the lobby list, which outlives this test's objects.
		TNLobbyClient.onChange = null;
		if (Directory.Exists(_saveFolder))
		{
			Directory.Delete(_saveFolder, true);
		}
	}

	#region Scene

	/// <summary>
	/// A scene object with the component; each reference the editor would have set gets a new child
	/// carrying that component (a GameObject reference, a new child), as the host does.
	/// </summary>
	private static T Build<T>(string name, bool isActive = true) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T component = go.AddComponent<T>();
		Wire(component, 2);
		go.SetActive(isActive);
		return component;
	}

	private static void Wire(Component component, int depth)
	{
		for (Type type = component.GetType(); type.Assembly != typeof(Component).Assembly; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
				if (!serialized || (field.GetValue(component) as UnityEngine.Object) != null)
				{
					continue;
				}
				GameObject child = null;
				if (field.FieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract))
				{
					child = new GameObject(field.Name);
					child.transform.parent = component.transform;
				}
				if (field.FieldType == typeof(GameObject))
				{
					field.SetValue(component, child);
				}
				else if (child != null)
				{
					Component part = (Component)s_addComponent.MakeGenericMethod(field.FieldType).Invoke(child, null);
					if (depth > 0)
					{
						Wire(part, depth - 1);
					}
					field.SetValue(component, part);
				}
			}
		}
	}

	/// <summary>
	/// The persistent object with the audio and the screen transitions.
	/// </summary>
	private static TransitionController BuildPersistentObject()
	{
		GameObject persistent = new GameObject("Persistent");
		persistent.SetActive(false);
		persistent.tag = PersistentGameObject.kTag;
		persistent.AddComponent<PersistentGameObject>();
		Wire(persistent.AddComponent<AudioController>(), 0);
		TransitionController transitions = persistent.AddComponent<TransitionController>();
		Wire(transitions, 0);
		persistent.SetActive(true);
		return transitions;
	}

	/// <summary>
	/// Another device's connection to the server at the address.
	/// </summary>
	private GameClient OtherDevice(string playerName, string address)
	{
		GameClient client = new GameClient();
		client.playerName = playerName;
		_clients.Add(client);
		client.Connect(address);
		Assert.True(client.isConnected);
		return client;
	}

	/// <summary>
	/// Frames until the condition holds (what the network sends arrives between frames), for a few
	/// seconds at most.
	/// </summary>
	private static bool RunUntil(Func<bool> done)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done())
		{
			if (clock.Elapsed.TotalSeconds > 5)
			{
				return false;
			}
			Engine.Step(0.02f);
			System.Threading.Thread.Sleep(2);
		}
		return true;
	}

	#endregion

	#region LAN menu

	private TransitionController _transitions;
	private NetworkLobbyBrowserBase _browser;
	private NetworkLobbyController _lobby;
	private GameUILobby _lobbyUI;

	/// <summary>
	/// The LAN browser and the (inactive) lobby it leads to, as the main menu holds them; the
	/// browser is left for the lobby as NetworkLobbyMasterController.LoadLobby does it.
	/// </summary>
	private void BuildLanMenu(string savedPlayerName)
	{
		PlayerPrefs.SetString(NetworkLobbyControllerBase.kKeyPlayerName, savedPlayerName);
		_transitions = BuildPersistentObject();

		_lobby = Build<NetworkLobbyController>("Lobby", false);
		_lobbyUI = (GameUILobby)typeof(NetworkLobbyControllerBase).GetField("LobbyUI", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_lobby);
		_lobbyUI.PlayerSlotUser.LblPlayerName.gameObject.AddComponent<Collider>();
		_lobbyUI.PlayerSlotEnemy.LblPlayerName.gameObject.AddComponent<Collider>();

		_browser = Build<NetworkLobbyBrowserBase>("BrowserLAN");
		_browser.PrefabServerUI = Build<NetworkLobbyListItem>("ServerItem").gameObject;
		_browser.ExitingBrowser += delegate(bool isJoiningGame, NetworkLobbyControllerBase.NetworkLobbyType lobbyType, bool isOnline)
		{
			NetworkLobbyControllerBase.LobbyType = lobbyType;
			_lobby.gameObject.SetActive(true);
			_lobby.Initialize();
		};
		_browser.Initialize();
	}

	/// <summary>
	/// Frames until the screen is black (its tween reports the end) and the browser has handed over.
	/// </summary>
	private void RunTransitionToLobby()
	{
		Engine.Step(0.1f);
		_transitions.TweenDone();
		Assert.True(RunUntil(() => NetworkController.IsNetGameConnected));
	}

	#endregion

	[Fact]
	public void HostedLanGameSeesThePlayerWhoJoinsAndLeaves()
	{
		BuildLanMenu("Hostess");

		// As HostGame does it, on a free port rather than the game's own (another program may hold it).
		Assert.True(TNServerInstance.Start(0));
		NetworkLobbyControllerBase.LobbyType = NetworkLobbyControllerBase.NetworkLobbyType.Host;
		_lobby.gameObject.SetActive(true);
		_lobby.Initialize();
		TNManager.Connect("127.0.0.1:" + TNServerInstance.game.tcpPort);
		TNManager.JoinChannel(1, null, false, 2, null);

		Assert.True(RunUntil(() => NetworkController.IsNetGameConnected && TNLobbyClient.knownServers.list.Count == 1
			&& TNLobbyClient.knownServers.list[0].internalAddress.Port == TNServerInstance.game.tcpPort));
		Assert.Equal("Hostess@" + Version.RawVersion, TNLobbyClient.knownServers.list[0].name);

		// Another device joins the game the LAN lobby lists, and picks its faction.
		GameClient guest = OtherDevice("Guest", TNLobbyClient.knownServers.list[0].internalAddress.ToString());
		guest.JoinChannel(1, null, false, 2, null);
		Assert.True(RunUntil(() => guest.isInChannel));
		guest.SendRFC(Target.All, _lobby.tno.uid, 0, "NetPlayerChangedFaction", guest.playerID, Faction.Uthuk);

		Assert.True(RunUntil(() => _lobbyUI.PlayerSlotEnemy.Model != null && _lobbyUI.PlayerSlotEnemy.Model.Faction == Faction.Uthuk));
		Assert.Equal("Hostess", guest.players[0].name);
		Assert.Equal(guest.playerID, _lobbyUI.PlayerSlotEnemy.Model.Id);
		Assert.Equal("Guest", _lobbyUI.PlayerSlotEnemy.LblPlayerName.value);
		Assert.True(_lobbyUI.TexStartButton.gameObject.activeSelf);

		guest.Disconnect();

		Assert.True(RunUntil(() => NetworkController.Players.Count == 0));
		Assert.Equal("Waiting...", _lobbyUI.PlayerSlotEnemy.LblPlayerName.value);
		Assert.False(_lobbyUI.TexStartButton.gameObject.activeSelf);
	}

	[Fact]
	public void ALanGameHostedOnThisMachineIsListedJoinedAndLeftOverTheNetwork()
	{
		// Another device hosts a game on this machine.
		TNServerInstance.serverName = NetworkLobbyControllerBase.GenerateLobbyName("Hostess");
		Assert.True(TNServerInstance.Start(0));
		string address = "127.0.0.1:" + TNServerInstance.game.tcpPort;
		GameClient host = OtherDevice("Hostess", address);
		host.JoinChannel(1, null, false, 2, null);
		System.Collections.Generic.List<object[]> heardByHost = new System.Collections.Generic.List<object[]>();
		host.onRFC = delegate(int senderID, uint objID, byte rfcID, string rfcName, object[] args) { heardByHost.Add(new object[] { rfcName, args }); };

		BuildLanMenu("Joiner");
		Assert.True(RunUntil(() => TNLobbyClient.knownServers.list.Count == 1
			&& TNLobbyClient.knownServers.list[0].internalAddress.ToString() == address));
		NetworkLobbyListItem listed = _browser.LayoutServers.GetComponentsInChildren<NetworkLobbyListItem>().Single();
		Assert.Equal("Hostess", listed.LblName.text);

		listed.OnButtonJoin();
		RunTransitionToLobby();

		// The lobby was open when the channel was entered, so it found the host there, and told it
		// of this player: name, faction (an enum) and unlocks, written field by field.
		Assert.True(RunUntil(() => host.players.Count == 1 && host.players[0].name == "Joiner"));
		Assert.Equal("Hostess", _lobbyUI.PlayerSlotEnemy.Model.PlayerName);
		Assert.True(RunUntil(() => heardByHost.Exists(rfc => (string)rfc[0] == "NetExpansion1Status")));
		object[] faction = heardByHost.Find(rfc => (string)rfc[0] == "NetPlayerChangedFaction");
		Assert.Equal(new object[] { NetworkController.PlayerId, Faction.Daqan }, (object[])faction[1]);

		// The host picks its faction and is ready; the lobby shows both.
		host.SendRFC(Target.All, _lobby.tno.uid, 0, "NetPlayerChangedFaction", host.playerID, Faction.Uthuk);
		host.SendRFC(Target.All, _lobby.tno.uid, 0, "NetPlayerReadyChange", true, host.playerID);
		Assert.True(RunUntil(() => _lobbyUI.PlayerSlotEnemy.LblIsReady.gameObject.activeSelf));
		Assert.Equal(Faction.Uthuk, _lobbyUI.PlayerSlotEnemy.Model.Faction);

		// A third player is refused.
		GameClient third = OtherDevice("Third", address);
		string refusal = null;
		third.onJoinChannel = delegate(bool success, string error) { refusal = error; };
		third.JoinChannel(1, null, false, 2, null);
		Assert.True(RunUntil(() => refusal != null));
		Assert.Equal("The channel is full", refusal);

		// The host's program ends: its game leaves the list, and the lobby sees the disconnect.
		TNServerInstance.Stop();
		Assert.True(RunUntil(() => !NetworkController.IsConnected && TNLobbyClient.knownServers.list.Count == 0));
		Assert.False(host.isConnected);
	}

	[Fact]
	public void ChannelListIsReadFromTheServerAndOrderedByTheChosenColumn()
	{
		Assert.True(TNServerInstance.Start(0));
		string address = "127.0.0.1:" + TNServerInstance.game.tcpPort;
		// Three hosts' games, each with its channel data as the online lobby writes it.
		foreach (Tuple<string, int> game in new[] { Tuple.Create("Cleo", 40), Tuple.Create("anna", 60), Tuple.Create("Bert", 24) })
		{
			GameClient host = OtherDevice(game.Item1, address);
			host.CreateChannel(null, false, 2, null);
			Assert.True(RunUntil(() => host.isInChannel));
			NetworkChannelData data = new NetworkChannelData(string.Empty);
			data.PlayerName = game.Item1;
			data.Gold = game.Item2;
			host.channelData = data.Serialize();
		}

		NetworkChannelList channels = null;
		TNManager.Connect(address);
		TNManager.SetPacketHandler(Packet.ResponseChannelList, delegate(Packet response, BinaryReader reader, System.Net.IPEndPoint source)
		{
			channels = new NetworkChannelList();
			channels.ReadFrom(reader);
		});
		TNManager.BeginSend(Packet.RequestChannelList);
		TNManager.EndSend();
		Assert.True(RunUntil(() => channels != null));
		Func<string[]> hosts = () => channels.list.Select(entry => entry.data.PlayerName).ToArray();

		Assert.Equal(new[] { "Cleo", "anna", "Bert" }, hosts());
		Assert.Equal(new[] { 1, 2, 3 }, channels.list.Select(entry => entry.id).ToArray());

		NetworkChannelList.OrderingBy(NetworkChannelList.OrderBy.NAME);
		channels.list.Sort(NetworkChannelList.CompareByHost);
		Assert.Equal(new[] { "anna", "Bert", "Cleo" }, hosts());

		NetworkChannelList.OrderingBy(NetworkChannelList.OrderBy.GOLD);
		channels.list.Sort(NetworkChannelList.CompareByGold);
		Assert.Equal(new[] { "Bert", "Cleo", "anna" }, hosts());

		// The same column again turns the order round; another column starts from the lowest.
		NetworkChannelList.OrderingBy(NetworkChannelList.OrderBy.GOLD);
		channels.list.Sort(NetworkChannelList.CompareByGold);
		Assert.Equal(new[] { "anna", "Cleo", "Bert" }, hosts());

		NetworkChannelList.OrderingBy(NetworkChannelList.OrderBy.NAME);
		channels.list.Sort(NetworkChannelList.CompareByHost);
		Assert.Equal(new[] { "anna", "Bert", "Cleo" }, hosts());
	}

	#region Online

	/// <summary>
	/// The title scene as the program starts it, with the online settings pointing at this machine.
	/// </summary>
	private MainMenuController StartGame(int lobbyPort, string versionFile)
	{
		Engine.Reset();
		Engine.PersistentDataPath = _saveFolder;
		PlayerPrefs.SetString("Network_LobbyServer", "127.0.0.1:" + lobbyPort);
		PlayerPrefs.SetString("Network_VersionUrl", new Uri(versionFile).AbsoluteUri);
		GameHost.Start();
		GameHost.Call("MenuUIIntroScreen.OnProceedIntro");
		return UnityEngine.Object.FindObjectOfType<MainMenuController>();
	}

	[Fact]
	public void OnlineBrowserConnectsThroughTheLobbyAtTheSettingAndAGameHostedThereIsListedAndJoined()
	{
		// The online server, as the server stand-in runs it: a lobby server listing a game server.
		TcpLobbyServer lobby = new TcpLobbyServer();
		GameServer online = new GameServer();
		online.lobbyLink = new TcpLobbyServerLink(online, lobby);
		Assert.True(lobby.Start(0) && online.Start(0));
		string versionFile = Path.Combine(_saveFolder, "version.txt");
		Directory.CreateDirectory(_saveFolder);
		try
		{
			// A published build other than this one: the update message, and no browser.
			File.WriteAllText(versionFile, "0\n");
			MainMenuController menu = StartGame(lobby.port, versionFile);
			Assert.True(RunUntil(() => CheckOnlineVersion.BuildNumber == "0"));
			GameHost.Call("MainMenuController.ShowOnlineMultiplayerGames");
			Assert.StartsWith("Please update", menu.MessageDialog.LabelDescription.text);
			Assert.False(menu.PanelOnlineLobby.gameObject.activeSelf);

			File.WriteAllText(versionFile, Version.BuildNumber + "\n");
			menu = StartGame(lobby.port, versionFile);
			Assert.True(RunUntil(() => CheckOnlineVersion.BuildNumber == Version.BuildNumber));
			GameHost.Call("MainMenuController.ShowOnlineMultiplayerGames");
			NetworkOnlineLobbyBrowser browser = UnityEngine.Object.FindObjectOfType<NetworkOnlineLobbyBrowser>();

			// Connected to the game server that the lobby lists, whose user count (this player) shows.
			Assert.True(RunUntil(() => browser.LblUserCount.text == Localization.Get("UI_Multiplayer_LobbyUser_Count")));
			Assert.Equal(online.tcpPort, TNLobbyClient.knownServers.list[0].externalAddress.Port);
			Assert.Equal(1, TNLobbyClient.knownServers.list[0].playerCount);
			Assert.True(browser.LobbyPanel.activeSelf);
			Assert.True(menu.PanelOnlineLobby.gameObject.activeInHierarchy && NetworkController.OnlineLobbyEnabled);

			GameHost.Call("NetworkOnlineLobbyBrowser.HostGame");
			Assert.True(RunUntil(() => NetworkController.IsNetGameConnected
				&& NetworkLobbyControllerBase.LobbyType == NetworkLobbyControllerBase.NetworkLobbyType.Host));

			// Another device finds the game open on the online server, at this build, and joins it.
			GameClient guest = OtherDevice("Guest", "127.0.0.1:" + online.tcpPort);
			NetworkChannelList channels = null;
			guest.SetPacketHandler(Packet.ResponseChannelList, delegate(Packet response, BinaryReader reader, System.Net.IPEndPoint source)
			{
				channels = new NetworkChannelList();
				channels.ReadFrom(reader);
			});
			guest.BeginSend(Packet.RequestChannelList);
			guest.EndSend();
			Assert.True(RunUntil(() => channels != null));
			NetworkChannelList.Entry game = channels.list.Single();
			Assert.Equal(NetworkChannelData.STATUS_OPEN, game.data.Status);
			Assert.Equal(Version.BuildNumber, game.data.BuildNumber);

			guest.JoinChannel(game.id, null, false, 2, null);
			Assert.True(RunUntil(() => guest.isInChannel && NetworkController.Players.Count == 1));
			Assert.Equal("Guest", NetworkController.Players[0].name);
		}
		finally
		{
			online.Stop();
			lobby.Stop();
		}
	}

	#endregion

	[Fact]
	public void APlayersTurnClockIsFoundForThePlayerMadeAtRunTime()
	{
		// As GameController makes its players: the clock the player requires comes first.
		PlayerController player = new GameObject("Player1").AddComponent<PlayerController>();
		player.Data.ID = 1;
		Engine.Step(0.1f);

		Assert.Same(player.Timer, NetworkGameTimer.GetTimerForPlayer(1));
	}

	[Fact]
	public void PurchaseTheStoreAnswersUnpaidLeavesTheExpansionLocked()
	{
		BuildPersistentObject();
		GameObject storeObject = new GameObject("IAPManager");
		storeObject.tag = "IAPManager";
		storeObject.AddComponent<IAPManagerDebug>();

		MenuStore store = Build<MenuStore>("Store");
		store.StoreItemSlots = new[] { Build<MenuStoreItem>("Slot0"), Build<MenuStoreItem>("Slot1") };
		Engine.Step(0.1f);
		Engine.Step(0.1f);

		MenuStoreItem expansion = store.StoreItemSlots[0];
		Assert.Equal(MenuStore.StoreItemID.Locust, expansion.Model);
		expansion.Clicked(expansion);
		store.DialogExpansion.BuyExpansion();
		for (int i = 0; i < 5; i++)
		{
			Engine.Step(0.1f);
		}

		Assert.False(IAPController.UnlockedDLC1);
		Assert.False(IAPManager.Instance.WasIAPPackPurchased(IAPManager.IAPPackID.Locust));
		Assert.False(PlayerPrefs.HasKey("LocustExpansionPurchaseKey"));
		Assert.True(store.DialogExpansion.ButtonBuyExpansion.gameObject.activeSelf);
		Assert.False(store.DialogExpansion.WaitingIndicator.gameObject.activeSelf);
	}
}
