/*
 * Sends an incoming invite from the shared matchmaking service to the menus: the handler skips the
 * intro panel, opens the online multiplayer menu, then asks the service for friend-invite
 * matchmaking. Awake and OnEnable attach it, OnDisable and OnDestroy detach it, and removing
 * before adding keeps at most one subscription.
 */
using UnityEngine;

public class MatchmakingController : MonoBehaviour
{
	public MenuUIIntroScreen panelIntro;
	public MainMenuController mainMenu;
	public NetworkOnlineLobbyBrowser onlineLobbyBrowser;

	// Use this for initialization
	void Awake ()
	{
		// Awake expects MatchmakingServiceFactory.Instance to be set already, with no null check
		// here.
		MatchmakingServiceFactory.Instance.InviteReceivedEvent -= HandleInviteRequest;
		MatchmakingServiceFactory.Instance.InviteReceivedEvent += HandleInviteRequest;
	}

	void HandleInviteRequest ()
	{
		DebugBehaviour.Log("Skip Intro Panel");
		panelIntro.SkipIntro();
		DebugBehaviour.Log("Skip Online Multiplayer");
		mainMenu.ShowOnlineMultiplayerGames();
		DebugBehaviour.Log("Show Matchmaking interface !");
		MatchmakingServiceFactory.Instance.ShowFriendInviteMatchmaking();
	}

	public void OnDestroy()
	{
		if(MatchmakingServiceFactory.Instance != null)
		{
			MatchmakingServiceFactory.Instance.InviteReceivedEvent -= HandleInviteRequest;
		}
	}

	void OnEnable ()
	{
		MatchmakingServiceFactory.Instance.InviteReceivedEvent -= HandleInviteRequest;
		MatchmakingServiceFactory.Instance.InviteReceivedEvent += HandleInviteRequest;
	}

	public void OnDisable()
	{
		if(MatchmakingServiceFactory.Instance != null)
		{
			MatchmakingServiceFactory.Instance.InviteReceivedEvent -= HandleInviteRequest;
		}
	}
}
