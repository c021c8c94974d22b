// Stand-in for the TNet networking plug-in's ServerList: the game servers a lobby knows of.
// Here the lobby is this process: a started TNServerInstance adds itself (see GameServer.LobbyServerLink).

using System.Net;

namespace TNet
{
	/// <summary>
	/// List of known game servers.
	/// </summary>

	public class ServerList
	{
		/// <summary>
		/// One known game server.
		/// </summary>

		public class Entry
		{
			public string name;
			public int playerCount;
			public IPEndPoint internalAddress;
			public IPEndPoint externalAddress;
		}

		/// <summary>
		/// The known servers.
		/// </summary>

		public List<Entry> list = new List<Entry>();
	}
}
