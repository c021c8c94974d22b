using UnityEngine;

/// <summary>
/// Opens the local network or the online lobby browser and tells the menu when the player leaves
/// it, to a lobby or back.
/// </summary>
public class NetworkLobbyBrowserMasterController : MonoBehaviour
{
	/// <summary>
	/// Raised when the open browser is left.
	/// </summary>
	public event NetworkLobbyBrowserBase.ExitingBrowserDelegate ExitingBrowser;

	[SerializeField]
	private NetworkLobbyBrowserBase BrowserLAN;

	[SerializeField]
	private NetworkOnlineLobbyBrowser BrowserOnline;

	private NetworkLobbyBrowserBase _curBrowser;

	private void Awake()
	{
		DisableBrowsers();
	}

	public void LoadBrowser(bool isOnline)
	{
		DisableBrowsers();
		_curBrowser = isOnline ? BrowserOnline : BrowserLAN;
		_curBrowser.IsOnline = isOnline;
		_curBrowser.gameObject.SetActive(true);
		_curBrowser.ExitingBrowser -= OnExitingBrowser;
		_curBrowser.ExitingBrowser += OnExitingBrowser;
		_curBrowser.Initialize();
	}

	private void DisableBrowsers()
	{
		BrowserLAN.gameObject.SetActive(false);
		BrowserOnline.gameObject.SetActive(false);
	}

	private void OnExitingBrowser(bool isJoiningGame, NetworkLobbyControllerBase.NetworkLobbyType lobbyType, bool isOnline)
	{
		_curBrowser.ExitingBrowser -= OnExitingBrowser;
		DisableBrowsers();

		if (ExitingBrowser != null)
		{
			ExitingBrowser(isJoiningGame, lobbyType, isOnline);
		}
	}
}
