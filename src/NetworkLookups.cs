/// <summary>
/// Ids shared by every client of a network game. An object created over the network carries the id
/// of the creation function that builds it, so each client builds it the same way from the values
/// sent with it.
/// </summary>
public static class NetworkLookups
{
	/// <summary>
	/// Creation ids of the game objects made over the network.
	/// </summary>
	public static class GameObject
	{
		/// <summary>
		/// A unit: built from its prefab path, its player id and the 1D index of its hex.
		/// </summary>
		public const int NetObj_Unit = 3;
	}
}
