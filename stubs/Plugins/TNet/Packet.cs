// Stand-in for the TNet networking plug-in's Packet enum: the ids of the packets the project's code sends
// and handles. The in-process server (GameServer.cs) answers RequestChannelList with ResponseChannelList.

namespace TNet
{
	/// <summary>
	/// Packet identifiers.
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
	}
}
