// Stand-in for the TNet networking plug-in's DataNode (a name/value tree). The project's code only names
// the type (src/TNet/IDataNodeSerializable.cs) and never builds, reads or writes one, so it has no members.

namespace TNet
{
	/// <summary>
	/// A named value with child nodes.
	/// </summary>

	public class DataNode
	{
	}
}
