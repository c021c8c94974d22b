using System.IO;

namespace TNet
{
	/// <summary>
	/// Interface used for classes that can be serialized to and from a binary format.
	/// </summary>

	public interface IBinarySerializable
	{
		/// <summary>
		/// Serialize the class instance to the specified stream.
		/// </summary>

		void Serialize (BinaryWriter writer);

		/// <summary>
		/// Deserialize the class instance from the specified stream.
		/// </summary>

		void Deserialize (BinaryReader reader);
	}
}
