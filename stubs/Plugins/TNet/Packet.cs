// Stand-in for the TNet networking plug-in's Packet enum: the ids of the packets that go between the game
// server (GameServer.cs) and its clients (GameClient.cs) over TCP, and of the LAN lobby's UDP datagrams
// (LanLobby.cs). The project's own code sends RequestChannelList and handles ResponseChannelList.

namespace TNet
{
	/// <summary>
	/// Packet identifiers. Each packet is its id (one byte) and then its contents, as listed.
	/// </summary>

	public enum Packet
	{
		/// <summary>
		/// Ask the server for the list of open channels.
		/// </summary>

		RequestChannelList,

		/// <summary>
		/// The server's list of open channels:
		/// int count, then for each channel: int id, int playerCount, int playerLimit, bool hasPassword, string data.
		/// </summary>

		ResponseChannelList,

		/// <summary>Client's first packet: string playerName.</summary>
		RequestID,

		/// <summary>Server's answer: int playerID.</summary>
		ResponseID,

		/// <summary>string playerName.</summary>
		RequestSetName,

		/// <summary>A player of the channel has a new name: int playerID, string name.</summary>
		ResponseRenamePlayer,

		/// <summary>int channelID (-2: a new channel), string password, bool persistent, int playerLimit.</summary>
		RequestJoinChannel,

		/// <summary>bool success; then string error, or: int channelID, int hostID, string data, int count, (int id, string name) for each other player.</summary>
		ResponseJoinChannel,

		/// <summary>Another player entered the channel: int playerID, string name.</summary>
		ResponsePlayerJoined,

		/// <summary>Another player left the channel: int playerID.</summary>
		ResponsePlayerLeft,

		/// <summary>The channel has a new host: int playerID.</summary>
		ResponseSetHost,

		/// <summary>Leave the channel.</summary>
		RequestLeaveChannel,

		/// <summary>Close the channel to players who have not joined it.</summary>
		RequestCloseChannel,

		/// <summary>string data.</summary>
		RequestSetChannelData,

		/// <summary>The channel's data changed: string data.</summary>
		ResponseSetChannelData,

		/// <summary>int rccID, then the values (see Serialization.WriteArray).</summary>
		RequestCreate,

		/// <summary>int rccID, uint objectID, then the values.</summary>
		ResponseCreate,

		/// <summary>uint objectID.</summary>
		RequestDestroy,

		/// <summary>uint objectID.</summary>
		ResponseDestroy,

		/// <summary>
		/// An RFC, one packet id per Target in its order (ForwardToAll + target):
		/// int senderID, uint objectID, byte rfcID, string rfcName (when rfcID is 0), then the values.
		/// </summary>

		ForwardToAll,
		ForwardToAllSaved,
		ForwardToOthers,
		ForwardToOthersSaved,
		ForwardToHost,
		Broadcast,

		/// <summary>LAN lobby datagram: which game servers are there?</summary>
		RequestServerList,

		/// <summary>LAN lobby datagram, a game server's answer: string name, int playerCount, int tcpPort.</summary>
		ResponseServerList,
	}
}
