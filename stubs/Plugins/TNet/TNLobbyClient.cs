// Stand-in for the TNet networking plug-in's lobby client: the list of game servers a lobby knows of.
// Here that is the LAN lobby on this machine (LanLobby.cs): from the first use of the list, the game
// servers that answer there are listed, and leave the list when they stop answering. While an online lobby
// client is enabled (TNTcpLobbyClient, TcpLobby.cs), the list is the online lobby server's instead.

using TNet;

public static class TNLobbyClient
{
	public delegate void OnListChange ();

	private static ServerList s_knownServers = new ServerList();
	private static OnListChange s_onChange;

	/// <summary>
	/// Whether the list is in use, so kept up to date.
	/// </summary>

	internal static bool isActive;

	/// <summary>
	/// The known game servers.
	/// </summary>

	public static ServerList knownServers { get { Listen(); return s_knownServers; } }

	/// <summary>
	/// Called, on the main thread between frames, when a server is added to or removed from the list.
	/// </summary>

	public static OnListChange onChange
	{
		get { Listen(); return s_onChange; }
		set { Listen(); s_onChange = value; }
	}

	private static void Listen ()
	{
		isActive = true;
		Pump.Ensure();
	}
}
