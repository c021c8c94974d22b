using UnityEngine;

public class NetworkLobbyMasterController : MonoBehaviour
{
	public delegate void ExitingLobbyDelegate(bool startedGame, MainMenuController.TitleScreenMenu returnScreen);
	/// <summary>
	/// This is an event hook for customization anywhere we deem necessary to exit the lobby. AKA not disable the master controller but let
	/// List know we are done.
	/// </summary>
	public event ExitingLobbyDelegate ExitingLobby;

	[SerializeField]
	private NetworkLobbyController LobbyController;

	
	[SerializeField]
	private NetworkOnlineLobbyController LobbyOnlineController;
	
	/// <summary>
	/// Make sure our lobby controller starts disabled by default
	/// </summary>
	private void Awake()
	{
		// Both controllers start inactive. LoadLobby activates exactly one of them.
		DisableLobbyControllers();
	}
	
	/// <summary>
	/// Loads the lobby specified by the lobby type and online param. No need to unload
	/// current lobby or register new lobby as this is done automatically.
	/// </summary>
	/// <param name="lobbyType">Lobby type.</param>
	/// <param name="isOnline">If set to <c>true</c> online.</param>
	public void LoadLobby(NetworkLobbyControllerBase.NetworkLobbyType lobbyType, bool isOnline)
	{
		DebugBehaviour.Log("LobbyType: "+lobbyType);
		DebugBehaviour.Log("Online: "+isOnline);
		NetworkLobbyControllerBase.LobbyType = lobbyType;

		LobbyOnlineController.gameObject.SetActive(isOnline);
		LobbyController.gameObject.SetActive(!isOnline);

		if (isOnline)
		{
			RegisterLobby(LobbyOnlineController);
			LobbyOnlineController.Initialize();
		}
		else
		{
			RegisterLobby(LobbyController);
			LobbyController.Initialize();
		}
	}
	
	private void DisableLobbyControllers()
	{
		LobbyController.gameObject.SetActive(false);
		LobbyOnlineController.gameObject.SetActive(false);
	}
	
	private void RegisterLobby(NetworkLobbyControllerBase lobby)
	{
		// Removing the handlers first keeps them from being attached twice when the same lobby is
		// loaded again.
		UnregisterLobby(lobby);
		if (lobby != null)
		{
			lobby.LeavingLobby += OnLeavingLobby;
			lobby.StartingGame += OnStartingGame;
		}
	}
	
	private void UnregisterLobby(NetworkLobbyControllerBase lobby)
	{
		if (lobby != null)
		{
			lobby.LeavingLobby -= OnLeavingLobby;
			lobby.StartingGame -= OnStartingGame;
		}
	}
	
	private void OnLeavingLobby(NetworkLobbyControllerBase lobbyLeaving, MainMenuController.TitleScreenMenu screenToReturnTo)
	{
		// Both controllers are disabled before listeners are notified.
		UnregisterLobby(lobbyLeaving);
		DisableLobbyControllers();
		
		if (ExitingLobby != null)
		{
			ExitingLobby(false, screenToReturnTo);
			// ExitingLobby fires once and is then cleared, so listeners must subscribe again
			// before the next exit.
			ExitingLobby = null;
		}
	}
	
	private void OnStartingGame(NetworkLobbyControllerBase lobbyStartingGame, MainMenuController.TitleScreenMenu screenToReturnTo)
	{
		UnregisterLobby(lobbyStartingGame);
		DisableLobbyControllers();
		
		if (ExitingLobby != null)
		{
			ExitingLobby(true, screenToReturnTo);
			// Cleared after firing, just like the leaving path, so each subscription covers one
			// exit.
			ExitingLobby = null;
		}
	}
}
