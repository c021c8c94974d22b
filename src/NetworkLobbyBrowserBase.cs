using UnityEngine;
using System.Collections;
using TNet;

/// <summary>
/// Lobby browser for games on the local network: it lists the game servers the lobby knows of,
/// hosts a game by starting a server on this device, or joins a listed one. Once connected it
/// fades to black, hands over to the lobby and enters the game's channel, so the lobby hears who
/// is there. The online browser derives from it.
/// </summary>
public class NetworkLobbyBrowserBase : MonoBehaviour
{
	#region Constants

	public const int kGamePort = 5127;

	/// <summary>
	/// A game server on the local network holds one game, in this channel.
	/// </summary>
	private const int kGameChannelID = 1;
	private const int kPlayerLimit = 2;
	private const float kConnectingDialogSeconds = 10f;

	#endregion

	#region Fields

	public delegate void ExitingBrowserDelegate(bool isJoiningGame, NetworkLobbyControllerBase.NetworkLobbyType lobbyType, bool isOnline);

	/// <summary>
	/// Raised once when the browser is left: to a lobby, or back.
	/// </summary>
	public event ExitingBrowserDelegate ExitingBrowser;

	public bool IsOnline;
	public UIGrid LayoutServers;
	public GameObject PrefabServerUI;
	public WaitingDialogController ConnectingDialog;

	protected NetworkLobbyControllerBase.NetworkLobbyType _lobbyType = NetworkLobbyControllerBase.NetworkLobbyType.Join;

	private TNet.List<NetworkLobbyListItem> _serverItems = new TNet.List<NetworkLobbyListItem>();

	#endregion

	#region Browser

	public virtual void Initialize()
	{
		ResetBrowser();
		TNLobbyClient.onChange -= RefreshServers;
		TNLobbyClient.onChange += RefreshServers;
		RefreshServers();
	}

	protected virtual void ResetBrowser()
	{
		SetConnectionDialogVisibility(false);
		ClearServers();
	}

	protected virtual void Exit()
	{
		TNLobbyClient.onChange -= RefreshServers;
		StopAllCoroutines();
		ClearServers();
	}

	/// <summary>
	/// Leaves the browser without joining a game.
	/// </summary>
	public void Back()
	{
		Exit();
		RaiseExitingBrowser(false);
	}

	/// <summary>
	/// Starts a game server on this device, listed under the player's saved name, and connects to
	/// it as the host.
	/// </summary>
	public void HostGame()
	{
		_lobbyType = NetworkLobbyControllerBase.NetworkLobbyType.Host;
		string playerName = PlayerPrefs.GetString(NetworkLobbyControllerBase.kKeyPlayerName, NetworkLobbyControllerBase.kDefaultName);
		NetworkController.GameName = NetworkLobbyControllerBase.GenerateLobbyName(playerName);
		TNServerInstance.Start(kGamePort);
		StartCoroutine(CoroutineShowConnectingDialog());
		TNManager.Connect("127.0.0.1:" + kGamePort);
	}

	private void OnServerJoin(NetworkLobbyListItem itemSelected)
	{
		_lobbyType = NetworkLobbyControllerBase.NetworkLobbyType.Join;
		StartCoroutine(CoroutineShowConnectingDialog());
		TNManager.Connect(itemSelected.Model.internalAddress.ToString());
	}

	private void RefreshServers()
	{
		ClearServers();
		foreach (ServerList.Entry entry in TNLobbyClient.knownServers.list)
		{
			GameObject serverObject = NGUITools.AddChild(LayoutServers.gameObject, PrefabServerUI);
			NetworkLobbyListItem item = serverObject.GetComponent<NetworkLobbyListItem>();
			item.Load(entry);
			item.Join += OnServerJoin;
			_serverItems.Add(item);
		}
		LayoutServers.Reposition();
	}

	private void ClearServers()
	{
		foreach (NetworkLobbyListItem item in _serverItems)
		{
			item.Join -= OnServerJoin;
			// Destroy takes effect at the end of the frame; hidden now, the grid skips it.
			Destroy(item.gameObject);
			item.gameObject.SetActive(false);
		}
		_serverItems.Clear();
	}

	#endregion

	#region Connection

	protected void SetConnectionDialogVisibility(bool isVisible)
	{
		if (isVisible)
		{
			ConnectingDialog.Show(Localization.Get("UI_Multiplayer_Connecting"));
		}
		else
		{
			ConnectingDialog.Hide();
		}
	}

	/// <summary>
	/// Shows the connecting dialog until a channel is joined, or for a while at most.
	/// </summary>
	protected IEnumerator CoroutineShowConnectingDialog()
	{
		SetConnectionDialogVisibility(true);
		float shownAt = Time.time;
		while (!TNManager.isInChannel && Time.time - shownAt < kConnectingDialogSeconds)
		{
			yield return null;
		}
		if (!TNManager.isInChannel)
		{
			SetConnectionDialogVisibility(false);
		}
	}

	/// <summary>
	/// The game was reached: the browser is left for the lobby.
	/// </summary>
	protected void ConnectionSuccess(bool success)
	{
		SetConnectionDialogVisibility(false);
		if (!success)
		{
			return;
		}
		Exit();
		RaiseExitingBrowser(true);
	}

	protected virtual IEnumerator CoroutineTransitionToBlackAndLoadLobby()
	{
		TransitionController transitions = TransitionController.Instance;
		transitions.ShowTransition(TransitionController.TransitionType.Black, 0.5f);
		while (!transitions.Done)
		{
			yield return null;
		}
	}

	private IEnumerator CoroutineEnterLobby()
	{
		yield return StartCoroutine(CoroutineTransitionToBlackAndLoadLobby());
		EnterGameChannel();
	}

	/// <summary>
	/// The lobby opens first and then the game's channel is entered (the host makes it), so the
	/// lobby hears of the join and of the players already there.
	/// </summary>
	private void EnterGameChannel()
	{
		ConnectionSuccess(true);
		TNManager.JoinChannel(kGameChannelID, null, false, kPlayerLimit, null);
	}

	private void RaiseExitingBrowser(bool isJoiningGame)
	{
		if (ExitingBrowser != null)
		{
			ExitingBrowser(isJoiningGame, _lobbyType, IsOnline);
		}
	}

	#endregion

	#region TNet Events

	private void OnNetworkConnect(bool success, string error)
	{
		if (!success)
		{
			DebugBehaviour.Log("Unable to connect: " + error);
			SetConnectionDialogVisibility(false);
			return;
		}
		StartCoroutine(CoroutineEnterLobby());
	}

	#endregion
}
