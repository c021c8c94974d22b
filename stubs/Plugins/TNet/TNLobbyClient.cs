// Stand-in for the TNet networking plug-in's lobby client: the list of game servers a lobby knows of.
// There is no lobby server here; the game servers started in this process list themselves
// (GameServer.LobbyServerLink), which is what a LAN lobby on this machine would find.

using TNet;

public static class TNLobbyClient
{
	public delegate void OnListChange ();

	/// <summary>
	/// The known game servers.
	/// </summary>

	public static ServerList knownServers = new ServerList();

	/// <summary>
	/// Called when a server is added to or removed from the list.
	/// </summary>

	public static OnListChange onChange;
}
