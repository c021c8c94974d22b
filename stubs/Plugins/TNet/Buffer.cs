// Stand-in for the TNet networking plug-in's Buffer: the bytes of one packet, written by the sender
// and read back by the receiver of the in-process server (GameServer.cs, GameClient.cs).

using System.IO;

namespace TNet
{
	/// <summary>
	/// Data buffer of a packet: the packet id as its first byte, then the packet's contents.
	/// </summary>

	public class Buffer
	{
		private MemoryStream _stream = new MemoryStream();
		private BinaryWriter _writer;
		private BinaryReader _reader;

		public Buffer ()
		{
			_writer = new BinaryWriter(_stream);
			_reader = new BinaryReader(_stream);
		}

		/// <summary>
		/// Start a new packet of the given type; write its contents with the returned writer.
		/// </summary>

		public BinaryWriter BeginPacket (Packet packet)
		{
			_stream.SetLength(0);
			_writer.Write((byte)packet);
			return _writer;
		}

		/// <summary>
		/// Finish the packet.
		/// </summary>

		public void EndPacket () { _writer.Flush(); }

		/// <summary>
		/// Read the packet from the start: the packet id, then its contents.
		/// </summary>

		public BinaryReader BeginReading ()
		{
			_stream.Position = 0;
			return _reader;
		}
	}
}
