namespace TNet
{
	/// <summary>
	/// Objects to send packets to. Used when sending RFCs or chat messages.
	/// </summary>

	public enum Target
	{
		/// <summary>
		/// Send the packet to everyone in the channel.
		/// </summary>

		All = 0,

		/// <summary>
		/// Send the packet to everyone in the channel and save it if necessary.
		/// </summary>

		AllSaved = 1,

		/// <summary>
		/// Send the packet to everyone but the sender.
		/// </summary>

		Others = 2,

		/// <summary>
		/// Send the packet to everyone but the sender and save it if necessary.
		/// </summary>

		OthersSaved = 3,

		/// <summary>
		/// Send the packet to the host.
		/// </summary>

		Host = 4,

		/// <summary>
		/// Send this packet to everyone in the lobby.
		/// </summary>

		Broadcast = 5,
	}
}
