// Stand-in for the TNet networking plug-in's Buffer: the bytes of one packet, written by the sender and
// read back by the receiver. Between the game server (GameServer.cs) and its clients (GameClient.cs) each
// packet travels over TCP as its length (4 bytes) and then its bytes.

using System.IO;

namespace TNet
{
	/// <summary>
	/// Data buffer of a packet: the packet id as its first byte, then the packet's contents.
	/// </summary>

	public class Buffer
	{
		private MemoryStream _stream;
		private BinaryWriter _writer;
		private BinaryReader _reader;

		public Buffer () : this(new MemoryStream()) { }

		/// <summary>
		/// A received packet.
		/// </summary>

		internal Buffer (byte[] bytes) : this(new MemoryStream(bytes)) { }

		private Buffer (MemoryStream stream)
		{
			_stream = stream;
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

		/// <summary>
		/// The packet's bytes.
		/// </summary>

		internal byte[] ToArray () { return _stream.ToArray(); }

		/// <summary>
		/// Send the packet's bytes on a stream: their count, then the bytes.
		/// </summary>

		internal static void WriteFrame (Stream stream, byte[] bytes)
		{
			byte[] frame = new byte[4 + bytes.Length];
			System.BitConverter.TryWriteBytes(new System.Span<byte>(frame, 0, 4), bytes.Length);
			System.Array.Copy(bytes, 0, frame, 4, bytes.Length);
			stream.Write(frame, 0, frame.Length);
		}

		/// <summary>
		/// The next packet on a stream, or null when the stream has closed.
		/// </summary>

		internal static Buffer ReadFrame (Stream stream)
		{
			byte[] size = ReadExactly(stream, 4);
			if (size == null) return null;
			byte[] bytes = ReadExactly(stream, System.BitConverter.ToInt32(size, 0));
			return bytes != null ? new Buffer(bytes) : null;
		}

		private static byte[] ReadExactly (Stream stream, int count)
		{
			byte[] bytes = new byte[count];
			for (int read = 0; read < count; )
			{
				int n = stream.Read(bytes, read, count - read);
				if (n <= 0) return null;
				read += n;
			}
			return bytes;
		}
	}
}
