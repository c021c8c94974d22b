// Stand-in for the TNet networking plug-in's ServerList: the game servers a lobby knows of.
// The LAN lobby (LanLobby.cs) fills it with the game servers that answer on this machine.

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
