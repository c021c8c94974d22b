// Stand-in for the TNet networking plug-in's TNServerInstance: starts and stops this process's game server
// (GameServer.cs), which listens on a TCP port of this machine and is listed in the LAN lobby.

using TNet;

public static class TNServerInstance
{
	private static GameServer s_game;
	private static string s_serverName = "Game Server";

	/// <summary>
	/// The running server, or null.
	/// </summary>

	public static GameServer game { get { return s_game; } }

	/// <summary>
	/// Whether a server is running.
	/// </summary>

	public static bool isActive { get { return s_game != null; } }

	/// <summary>
	/// Name the server is listed under in the lobby.
	/// </summary>

	public static string serverName
	{
		get { return s_serverName; }
		set
		{
			s_serverName = value;
			if (s_game != null) s_game.name = value;
		}
	}

	/// <summary>
	/// Start a server on the given TCP port (0: a free one), stopping the one already running. False when the
	/// port is taken.
	/// </summary>

	public static bool Start (int tcpPort)
	{
		Stop();
		GameServer game = new GameServer();
		game.name = s_serverName;
		if (!game.Start(tcpPort)) return false;
		s_game = game;
		return true;
	}

	/// <summary>
	/// Stop the server: its clients are disconnected and it leaves the lobby's list.
	/// </summary>

	public static void Stop ()
	{
		if (s_game == null) return;
		GameServer game = s_game;
		s_game = null;
		game.Stop();
	}
}
