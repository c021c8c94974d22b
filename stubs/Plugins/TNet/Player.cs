// Stand-in for the TNet networking plug-in's Player: a connected player as seen by a client.

namespace TNet
{
	/// <summary>
	/// A player connected to the server.
	/// </summary>

	public class Player
	{
		/// <summary>
		/// Unique id the server gave the player.
		/// </summary>

		public int id;

		/// <summary>
		/// Name the player chose.
		/// </summary>

		public string name;

		public Player (int id, string name)
		{
			this.id = id;
			this.name = name;
		}
	}
}
