using System.Net;

namespace TNet
{
	/// <summary>
	/// Helper struct that has a buffer and an IP address associated with it.
	/// </summary>

	public struct Datagram
	{
		/// <summary>
		/// Data buffer.
		/// </summary>

		public Buffer buffer;

		/// <summary>
		/// Remote IP address associated with the packet.
		/// </summary>

		public IPEndPoint ip;
	}
}
