// Stand-in for the TNet networking plug-in's GameClient: one TCP connection to a game server (GameServer.cs)
// on this machine. TNManager.client is the game's own connection; another GameClient is another player.
// Connecting (the server gives the player id) finishes within Connect. What the server sends afterwards is
// read on a thread of its own and handed to the callbacks on the main thread once a frame (Pump.cs):
// joining a channel, the others joining, leaving and renaming, RFCs, and the making and destroying of objects.

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TNet
{
	/// <summary>
	/// A connection to the game server.
	/// </summary>

	public class GameClient
	{
		public delegate void OnPacket (Packet response, BinaryReader reader, IPEndPoint source);

		/// <summary>Connecting finished: success, or the error.</summary>
		public Action<bool, string> onConnect;

		/// <summary>The connection closed.</summary>
		public Action onDisconnect;

		/// <summary>Joining a channel finished: success, or the error.</summary>
		public Action<bool, string> onJoinChannel;

		/// <summary>Another player joined this client's channel.</summary>
		public Action<Player> onPlayerJoined;

		/// <summary>Another player left this client's channel.</summary>
		public Action<Player> onPlayerLeft;

		/// <summary>Another player in the channel changed its name: the player, its previous name.</summary>
		public Action<Player, string> onRenamePlayer;

		/// <summary>An RFC reached this client: sender's player id, object id, RFC id, RFC name, arguments.</summary>
		public Action<int, uint, byte, string, object[]> onRFC;

		/// <summary>An object was made in this client's channel: its creation function's id, the object's id, the values.</summary>
		public Action<int, uint, object[]> onCreate;

		/// <summary>An object of this client's channel was destroyed: its id.</summary>
		public Action<uint> onDestroy;

		/// <summary>
		/// Milliseconds that connecting (and being given a player id) may take.
		/// </summary>

		private const int kConnectTimeout = 5000;

		private static System.Collections.Generic.List<GameClient> s_connected = new System.Collections.Generic.List<GameClient>();

		private TcpClient _tcp;
		private IPEndPoint _serverAddress;
		private ConcurrentQueue<Buffer> _received;
		private int _playerID = 1;
		private string _playerName = "Guest";
		private int _channelID;
		private int _hostID;
		private string _channelData;
		private List<Player> _players = new List<Player>();
		private Dictionary<Packet, OnPacket> _packetHandlers = new Dictionary<Packet, OnPacket>();
		private Buffer _sending;
		private int _timeout;

		/// <summary>Whether connected to a server.</summary>
		public bool isConnected { get { return _tcp != null; } }

		/// <summary>Whether in a channel.</summary>
		public bool isInChannel { get { return _channelID != 0; } }

		/// <summary>Id of the channel this client is in, 0 when none.</summary>
		public int channelID { get { return _channelID; } }

		/// <summary>Whether this client hosts its channel (alone, it is its own host).</summary>
		public bool isHosting { get { return _channelID == 0 || _hostID == _playerID; } }

		/// <summary>This client's player id, given by the server.</summary>
		public int playerID { get { return _playerID; } }

		/// <summary>The other players in this client's channel.</summary>
		public List<Player> players { get { return _players; } }

		/// <summary>This client's player name; a change reaches the others in the channel.</summary>
		public string playerName
		{
			get { return _playerName; }
			set
			{
				_playerName = value;
				SyncPlayerData();
			}
		}

		/// <summary>
		/// Seconds the server keeps this connection while it hears nothing from it (0 until set). The server
		/// drops a connection when its socket closes (its program ends), never for silence.
		/// </summary>
		public int timeout { get { return _timeout; } }

		/// <summary>Data of the channel this client is in (set by its players, listed with the channel).</summary>
		public string channelData
		{
			get { return isInChannel ? _channelData : null; }
			set
			{
				if (!isInChannel) return;
				_channelData = value;
				BeginSend(Packet.RequestSetChannelData).Write(value ?? string.Empty);
				EndSend();
			}
		}

		/// <summary>
		/// Connect to "host:port" and be given a player id; onConnect tells how it went before this returns.
		/// </summary>

		public void Connect (string address)
		{
			Disconnect();

			int colon = address.LastIndexOf(':');
			int port;
			TcpClient tcp = new TcpClient();

			try
			{
				if (colon < 0 || !int.TryParse(address.Substring(colon + 1), out port)) throw new FormatException();
				if (!tcp.ConnectAsync(address.Substring(0, colon).Trim('[', ']'), port).Wait(kConnectTimeout)) throw new TimeoutException();
				tcp.NoDelay = true;

				NetworkStream stream = tcp.GetStream();
				stream.ReadTimeout = kConnectTimeout;
				Buffer hello = new Buffer();
				hello.BeginPacket(Packet.RequestID).Write(_playerName);
				hello.EndPacket();
				Buffer.WriteFrame(stream, hello.ToArray());

				BinaryReader reply = Buffer.ReadFrame(stream).BeginReading();
				if ((Packet)reply.ReadByte() != Packet.ResponseID) throw new InvalidDataException();
				_playerID = reply.ReadInt32();
				stream.ReadTimeout = Timeout.Infinite;
			}
			catch (Exception)
			{
				tcp.Close();
				if (onConnect != null) onConnect(false, "Unable to connect to " + address);
				return;
			}

			_tcp = tcp;
			_serverAddress = (IPEndPoint)tcp.Client.RemoteEndPoint;
			_received = new ConcurrentQueue<Buffer>();
			ConcurrentQueue<Buffer> received = _received;
			Thread reader = new Thread(delegate() { Read(tcp, received); });
			reader.IsBackground = true;
			reader.Start();

			lock (s_connected) s_connected.Add(this);
			Pump.Ensure();
			if (onConnect != null) onConnect(true, null);
		}

		/// <summary>
		/// Leave the channel and close the connection.
		/// </summary>

		public void Disconnect ()
		{
			if (_tcp == null) return;
			Close();
			if (onDisconnect != null) onDisconnect();
		}

		private void Close ()
		{
			_tcp.Close();
			_tcp = null;
			_received = null;
			lock (s_connected) s_connected.Remove(this);
			LeftChannel();
		}

		private void LeftChannel ()
		{
			_channelID = 0;
			_channelData = null;
			_players.Clear();
		}

		/// <summary>
		/// Join the channel with the given id, creating it (with these settings) if it does not exist.
		/// The level name is not used: every caller passes none.
		/// </summary>

		public void JoinChannel (int channelID, string levelName, bool persistent, int playerLimit, string password)
		{
			if (_tcp == null)
			{
				if (onJoinChannel != null) onJoinChannel(false, "Not connected");
				return;
			}
			BinaryWriter writer = BeginSend(Packet.RequestJoinChannel);
			writer.Write(channelID);
			writer.Write(password ?? string.Empty);
			writer.Write(persistent);
			writer.Write(playerLimit);
			EndSend();
		}

		/// <summary>
		/// Create a new channel with the given settings and join it as its host.
		/// </summary>

		public void CreateChannel (string levelName, bool persistent, int playerLimit, string password)
		{
			JoinChannel(GameServer.kNewChannel, levelName, persistent, playerLimit, password);
		}

		/// <summary>
		/// Leave the current channel.
		/// </summary>

		public void LeaveChannel ()
		{
			if (!isInChannel) return;
			LeftChannel();
			BeginSend(Packet.RequestLeaveChannel);
			EndSend();
		}

		/// <summary>
		/// Close the current channel to players who have not joined it yet; it is no longer listed.
		/// </summary>

		public void CloseChannel ()
		{
			if (!isInChannel) return;
			BeginSend(Packet.RequestCloseChannel);
			EndSend();
		}

		/// <summary>
		/// Send this player's data (its name) to the server, and so to the others in the channel.
		/// </summary>

		public void SyncPlayerData ()
		{
			if (_tcp == null) return;
			BeginSend(Packet.RequestSetName).Write(_playerName);
			EndSend();
		}

		/// <summary>
		/// Set how long the server keeps this connection while it is silent.
		/// </summary>

		public void SetTimeout (int seconds)
		{
			_timeout = seconds;
		}

		/// <summary>
		/// Make an object on every client of the channel, this one included (see GameServer). Every object lives
		/// until it is destroyed, as a persistent one does. Dropped when not in a channel.
		/// </summary>

		public void CreateEx (int rccID, bool persistent, object[] objs)
		{
			if (!isInChannel) return;
			BinaryWriter writer = BeginSend(Packet.RequestCreate);
			writer.Write(rccID);
			Serialization.WriteArray(writer, objs);
			EndSend();
		}

		/// <summary>
		/// Destroy the object with the given id on every client of the channel. Dropped when not in a channel.
		/// </summary>

		public void DestroyObject (uint objID)
		{
			if (!isInChannel) return;
			BeginSend(Packet.RequestDestroy).Write(objID);
			EndSend();
		}

		/// <summary>
		/// Set the function that handles packets of the given type.
		/// </summary>

		public void SetPacketHandler (Packet packet, OnPacket handler)
		{
			_packetHandlers[packet] = handler;
		}

		/// <summary>
		/// Begin a packet to the server; write its contents with the returned writer, then call EndSend.
		/// </summary>

		public BinaryWriter BeginSend (Packet packet)
		{
			_sending = new Buffer();
			return _sending.BeginPacket(packet);
		}

		/// <summary>
		/// Send the packet begun with BeginSend. Dropped when not connected.
		/// </summary>

		public void EndSend ()
		{
			Buffer buffer = _sending;
			_sending = null;
			buffer.EndPacket();
			if (_tcp == null) return;

			try
			{
				Buffer.WriteFrame(_tcp.GetStream(), buffer.ToArray());
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Send an RFC for the object with the given id to the players the target names (see GameServer.ForwardRFC).
		/// </summary>

		public void SendRFC (Target target, uint objID, byte rfcID, string rfcName, params object[] args)
		{
			if (_tcp == null) return;
			BinaryWriter writer = BeginSend(Packet.ForwardToAll + (int)target);
			writer.Write(_playerID);
			writer.Write(objID);
			writer.Write(rfcID);
			if (rfcID == 0) writer.Write(rfcName);
			Serialization.WriteArray(writer, args);
			EndSend();
		}

		internal Player FindPlayer (int id)
		{
			foreach (Player player in _players) if (player.id == id) return player;
			return null;
		}

		/// <summary>
		/// Read the server's packets until the connection closes; a null packet tells of the close.
		/// </summary>

		private static void Read (TcpClient tcp, ConcurrentQueue<Buffer> received)
		{
			Buffer packet;
			do
			{
				try { packet = Buffer.ReadFrame(tcp.GetStream()); }
				catch (Exception) { packet = null; }
				received.Enqueue(packet);
			}
			while (packet != null);
		}

		/// <summary>
		/// Hand what every connected client received to its callbacks (on the main thread, once a frame).
		/// </summary>

		internal static void ProcessAllPackets ()
		{
			GameClient[] clients;
			lock (s_connected) clients = s_connected.ToArray();
			foreach (GameClient client in clients) client.ProcessPackets();
		}

		/// <summary>
		/// Hand the packets received so far to the callbacks, in order, while the connection lasts.
		/// </summary>

		public void ProcessPackets ()
		{
			ConcurrentQueue<Buffer> received = _received;
			Buffer packet;

			while (received != null && received == _received && received.TryDequeue(out packet))
			{
				if (packet == null)
				{
					Disconnect();
					return;
				}
				ReceivePacket(packet);
			}
		}

		private void ReceivePacket (Buffer buffer)
		{
			BinaryReader reader = buffer.BeginReading();
			Packet packet = (Packet)reader.ReadByte();

			switch (packet)
			{
				case Packet.ResponseJoinChannel:
				{
					if (!reader.ReadBoolean())
					{
						if (onJoinChannel != null) onJoinChannel(false, reader.ReadString());
						return;
					}
					LeftChannel();
					_channelID = reader.ReadInt32();
					_hostID = reader.ReadInt32();
					_channelData = reader.ReadString();
					for (int i = reader.ReadInt32(); i > 0; --i) _players.Add(new Player(reader.ReadInt32(), reader.ReadString()));
					if (onJoinChannel != null) onJoinChannel(true, null);
					return;
				}
				case Packet.ResponsePlayerJoined:
				{
					if (!isInChannel) return;
					Player player = new Player(reader.ReadInt32(), reader.ReadString());
					_players.Add(player);
					if (onPlayerJoined != null) onPlayerJoined(player);
					return;
				}
				case Packet.ResponsePlayerLeft:
				{
					Player player = FindPlayer(reader.ReadInt32());
					if (player == null) return;
					_players.Remove(player);
					if (onPlayerLeft != null) onPlayerLeft(player);
					return;
				}
				case Packet.ResponseRenamePlayer:
				{
					Player player = FindPlayer(reader.ReadInt32());
					string name = reader.ReadString();
					if (player == null || player.name == name) return;
					string previous = player.name;
					player.name = name;
					if (onRenamePlayer != null) onRenamePlayer(player, previous);
					return;
				}
				case Packet.ResponseSetHost:
					_hostID = reader.ReadInt32();
					return;
				case Packet.ResponseSetChannelData:
					if (isInChannel) _channelData = reader.ReadString();
					return;
				case Packet.ResponseCreate:
				{
					if (!isInChannel) return;
					int rccID = reader.ReadInt32();
					uint objID = reader.ReadUInt32();
					object[] args = Serialization.ReadArray(reader);
					if (onCreate != null) onCreate(rccID, objID, args);
					return;
				}
				case Packet.ResponseDestroy:
					if (isInChannel && onDestroy != null) onDestroy(reader.ReadUInt32());
					return;
				case Packet.ForwardToAll:
				case Packet.ForwardToAllSaved:
				case Packet.ForwardToOthers:
				case Packet.ForwardToOthersSaved:
				case Packet.ForwardToHost:
				case Packet.Broadcast:
				{
					int senderID = reader.ReadInt32();
					uint objID = reader.ReadUInt32();
					byte rfcID = reader.ReadByte();
					string rfcName = rfcID == 0 ? reader.ReadString() : null;
					object[] args = Serialization.ReadArray(reader);
					if (onRFC != null) onRFC(senderID, objID, rfcID, rfcName, args);
					return;
				}
			}

			OnPacket handler;
			if (_packetHandlers.TryGetValue(packet, out handler)) handler(packet, reader, _serverAddress);
		}
	}
}
