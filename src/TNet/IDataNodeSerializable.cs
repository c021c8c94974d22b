namespace TNet
{
	/// <summary>
	/// Interface used for classes that can be serialized to and from nodes.
	/// </summary>

	public interface IDataNodeSerializable
	{
		/// <summary>
		/// Serialize the class instance to the specified node.
		/// </summary>

		void Serialize (DataNode node);

		/// <summary>
		/// Deserialize the class instance from the specified node.
		/// </summary>

		void Deserialize (DataNode node);
	}
}
