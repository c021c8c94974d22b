// Stand-in for the TNet networking plug-in's game server: it listens for TCP connections on this machine
// (loopback), gives each connected player an id and keeps their channels (members, host, player limit,
// password, data). It passes RFCs and the making and destroying of network objects between the players
// of a channel and answers the channel list. Its work runs on threads of its own, so a program that only
// serves (TNServerInstance, or another program) needs no frame loop. Its lobby link lists it in the LAN
// lobby (LanLobby.cs).

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TNet
{
	/// <summary>
	/// A game server.
	/// </summary>

	public class GameServer
	{
		/// <summary>
		/// A connected player.
		/// </summary>

		internal class Connection
		{
			public TcpClient tcp;
			public int id;
			public string name;
			public Channel channel;

			/// <summary>
			/// Send a packet; a connection that has closed drops it (its reader reports the close).
			/// </summary>

			public void Send (byte[] bytes)
			{
				try
				{
					Buffer.WriteFrame(tcp.GetStream(), bytes);
				}
				catch (System.Exception) { }
			}
		}

		/// <summary>
		/// A channel: the players in it, its host and its settings.
		/// </summary>

		internal class Channel
		{
			public int id;
			public string password;
			public int playerLimit;
			public bool persistent;
			public bool closed;
			public string data;
			public Connection host;
			public System.Collections.Generic.List<Connection> members = new System.Collections.Generic.List<Connection>();
		}

		/// <summary>
		/// The server's entry in the LAN lobby: while started, the server answers the lobby clients on this machine.
		/// </summary>

		public class LobbyServerLink
		{
			private GameServer _server;
			private LanLobby.Responder _responder;

			internal LobbyServerLink (GameServer server) { _server = server; }

			internal virtual void Start ()
			{
				Stop();
				_responder = LanLobby.Responder.Start(_server);
			}

			/// <summary>
			/// Take the server off the lobby's list, so that it is no longer offered to players.
			/// </summary>

			public virtual void Stop ()
			{
				if (_responder != null) _responder.Stop();
				_responder = null;
			}
		}

		/// <summary>
		/// What happened on a connection: a packet arrived, or (no packet) it closed.
		/// </summary>

		private struct Event
		{
			public Connection connection;
			public Buffer packet;
		}

		/// <summary>
		/// First id of the objects made over the network, above the ids TNObject gives a process's own objects.
		/// </summary>

		private const uint kFirstObjectID = 0x1000000;

		/// <summary>
		/// Channel id that asks for a new channel.
		/// </summary>

		internal const int kNewChannel = -2;

		/// <summary>
		/// Link to the lobby that lists this server.
		/// </summary>

		public LobbyServerLink lobbyLink;

		/// <summary>
		/// Name the server is listed under.
		/// </summary>

		public volatile string name = "Game Server";

		private TcpListener _listener;
		private System.Collections.Generic.List<Connection> _open = new System.Collections.Generic.List<Connection>();
		private BlockingCollection<Event> _events = new BlockingCollection<Event>();
		private System.Collections.Generic.List<Connection> _clients = new System.Collections.Generic.List<Connection>();
		private SortedDictionary<int, Channel> _channels = new SortedDictionary<int, Channel>();
		private int _lastPlayerID;
		private uint _lastObjectID = kFirstObjectID - 1;
		private int _playerCount;

		public GameServer () { lobbyLink = new LobbyServerLink(this); }

		/// <summary>
		/// Whether the server is listening.
		/// </summary>

		public bool isActive { get { return _listener != null; } }

		/// <summary>
		/// Port the server listens on (the one given, or the free one chosen for port 0).
		/// </summary>

		public int tcpPort { get { return _listener != null ? ((IPEndPoint)_listener.LocalEndpoint).Port : 0; } }

		/// <summary>
		/// Number of connected players.
		/// </summary>

		public int playerCount { get { return _playerCount; } }

		/// <summary>
		/// Listen on the given TCP port of the loopback address (0: a free port) and join the LAN lobby.
		/// False when the port is taken.
		/// </summary>

		public bool Start (int port)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			try
			{
				listener.Start();
			}
			catch (SocketException)
			{
				return false;
			}
			_listener = listener;
			StartThread(Accept);
			StartThread(Work);
			lobbyLink.Start();
			return true;
		}

		/// <summary>
		/// Stop: the server leaves the lobby and closes every connection; its players see the disconnect.
		/// </summary>

		public void Stop ()
		{
			if (_listener == null) return;
			lobbyLink.Stop();
			_listener.Stop();
			_listener = null;
			_events.CompleteAdding();
			lock (_open) foreach (Connection connection in _open) connection.tcp.Close();
		}

		private static void StartThread (ThreadStart work)
		{
			Thread thread = new Thread(work);
			thread.IsBackground = true;
			thread.Start();
		}

		#region Threads

		/// <summary>
		/// Accept connections; each gets a thread that reads its packets into the events.
		/// </summary>

		private void Accept ()
		{
			TcpListener listener = _listener;
			try
			{
				for (;;)
				{
					Connection connection = new Connection();
					connection.tcp = listener.AcceptTcpClient();
					connection.tcp.NoDelay = true;
					lock (_open) _open.Add(connection);
					StartThread(delegate() { Read(connection); });
				}
			}
			catch (System.Exception) { }
		}

		private void Read (Connection connection)
		{
			Buffer packet;
			do
			{
				try { packet = Buffer.ReadFrame(connection.tcp.GetStream()); }
				catch (System.Exception) { packet = null; }
				Event e = new Event();
				e.connection = connection;
				e.packet = packet;
				try { _events.Add(e); }
				catch (System.InvalidOperationException) { break; }
			}
			while (packet != null);
			if (!isActive) connection.tcp.Close();
		}

		/// <summary>
		/// Handle the events one at a time, so the channels are only touched here.
		/// </summary>

		private void Work ()
		{
			foreach (Event e in _events.GetConsumingEnumerable())
			{
				if (e.packet == null) RemoveClient(e.connection);
				else
				{
					try { ReceivePacket(e.connection, e.packet); }
					catch (System.Exception) { RemoveClient(e.connection); }
				}
			}
		}

		#endregion

		private void RemoveClient (Connection connection)
		{
			LeaveChannel(connection);
			connection.tcp.Close();
			lock (_open) _open.Remove(connection);
			if (_clients.Remove(connection)) _playerCount = _clients.Count;
		}

		/// <summary>
		/// Lowest channel id not in use.
		/// </summary>

		private int FreeChannelID ()
		{
			int id = 1;
			while (_channels.ContainsKey(id)) ++id;
			return id;
		}

		private static BinaryWriter Begin (Buffer buffer, Packet packet) { return buffer.BeginPacket(packet); }

		private static byte[] Bytes (Buffer buffer) { buffer.EndPacket(); return buffer.ToArray(); }

		/// <summary>
		/// Put the client in the channel, creating the channel if it does not exist (the client is then its host).
		/// The client learns the channel and the players already there, then they learn of it.
		/// </summary>

		private void JoinChannel (Connection client, int channelID, string password, bool persistent, int playerLimit)
		{
			LeaveChannel(client);
			if (channelID == kNewChannel) channelID = FreeChannelID();

			Channel channel;
			string error = null;

			if (!_channels.TryGetValue(channelID, out channel))
			{
				channel = new Channel();
				channel.id = channelID;
				channel.password = password;
				channel.playerLimit = playerLimit;
				channel.persistent = persistent;
				_channels[channelID] = channel;
			}
			else if (channel.closed) error = "The channel is closed";
			else if (!string.IsNullOrEmpty(channel.password) && channel.password != password) error = "Wrong password";
			else if (channel.members.Count >= channel.playerLimit) error = "The channel is full";

			Buffer reply = new Buffer();
			BinaryWriter writer = Begin(reply, Packet.ResponseJoinChannel);
			writer.Write(error == null);

			if (error != null)
			{
				writer.Write(error);
				client.Send(Bytes(reply));
				return;
			}

			if (channel.host == null) channel.host = client;
			client.channel = channel;
			writer.Write(channel.id);
			writer.Write(channel.host.id);
			writer.Write(channel.data ?? string.Empty);
			writer.Write(channel.members.Count);
			foreach (Connection other in channel.members)
			{
				writer.Write(other.id);
				writer.Write(other.name);
			}
			client.Send(Bytes(reply));

			Buffer joined = new Buffer();
			writer = Begin(joined, Packet.ResponsePlayerJoined);
			writer.Write(client.id);
			writer.Write(client.name);
			SendToChannel(channel, Bytes(joined));
			channel.members.Add(client);
		}

		/// <summary>
		/// Take the client out of its channel: the others hear that it left, the host passes on, and an empty
		/// channel that is not persistent goes.
		/// </summary>

		private void LeaveChannel (Connection client)
		{
			Channel channel = client.channel;
			if (channel == null) return;

			channel.members.Remove(client);
			client.channel = null;

			Buffer left = new Buffer();
			Begin(left, Packet.ResponsePlayerLeft).Write(client.id);
			SendToChannel(channel, Bytes(left));

			if (channel.host == client)
			{
				channel.host = channel.members.Count > 0 ? channel.members[0] : null;
				if (channel.host != null)
				{
					Buffer host = new Buffer();
					Begin(host, Packet.ResponseSetHost).Write(channel.host.id);
					SendToChannel(channel, Bytes(host));
				}
			}
			if (channel.members.Count == 0 && !channel.persistent) _channels.Remove(channel.id);
		}

		private static void SendToChannel (Channel channel, byte[] bytes)
		{
			foreach (Connection member in channel.members) member.Send(bytes);
		}

		/// <summary>
		/// Answer a packet from a client.
		/// </summary>

		private void ReceivePacket (Connection client, Buffer buffer)
		{
			BinaryReader reader = buffer.BeginReading();
			Packet packet = (Packet)reader.ReadByte();
			Channel channel = client.channel;

			switch (packet)
			{
				case Packet.RequestID:
				{
					client.name = reader.ReadString();
					client.id = ++_lastPlayerID;
					_clients.Add(client);
					_playerCount = _clients.Count;
					Buffer reply = new Buffer();
					Begin(reply, Packet.ResponseID).Write(client.id);
					client.Send(Bytes(reply));
					break;
				}
				case Packet.RequestSetName:
				{
					client.name = reader.ReadString();
					if (channel == null) break;
					Buffer rename = new Buffer();
					BinaryWriter writer = Begin(rename, Packet.ResponseRenamePlayer);
					writer.Write(client.id);
					writer.Write(client.name);
					byte[] bytes = Bytes(rename);
					foreach (Connection other in channel.members) if (other != client) other.Send(bytes);
					break;
				}
				case Packet.RequestJoinChannel:
				{
					int channelID = reader.ReadInt32();
					string password = reader.ReadString();
					bool persistent = reader.ReadBoolean();
					JoinChannel(client, channelID, password, persistent, reader.ReadInt32());
					break;
				}
				case Packet.RequestLeaveChannel:
					LeaveChannel(client);
					break;
				case Packet.RequestCloseChannel:
					if (channel != null) channel.closed = true;
					break;
				case Packet.RequestSetChannelData:
				{
					if (channel == null) break;
					channel.data = reader.ReadString();
					Buffer data = new Buffer();
					Begin(data, Packet.ResponseSetChannelData).Write(channel.data);
					byte[] bytes = Bytes(data);
					foreach (Connection other in channel.members) if (other != client) other.Send(bytes);
					break;
				}
				case Packet.RequestChannelList:
				{
					Buffer reply = new Buffer();
					BinaryWriter writer = Begin(reply, Packet.ResponseChannelList);
					System.Collections.Generic.List<Channel> open = new System.Collections.Generic.List<Channel>();
					foreach (Channel each in _channels.Values) if (!each.closed) open.Add(each);

					writer.Write(open.Count);
					foreach (Channel each in open)
					{
						writer.Write(each.id);
						writer.Write(each.members.Count);
						writer.Write(each.playerLimit);
						writer.Write(!string.IsNullOrEmpty(each.password));
						writer.Write(each.data ?? string.Empty);
					}
					client.Send(Bytes(reply));
					break;
				}
				case Packet.RequestCreate:
				{
					// The new object's id goes after the creation function's; the values follow as sent.
					if (channel == null) break;
					Buffer create = new Buffer();
					BinaryWriter writer = Begin(create, Packet.ResponseCreate);
					writer.Write(reader.ReadInt32());
					writer.Write(++_lastObjectID);
					reader.BaseStream.CopyTo(writer.BaseStream);
					SendToChannel(channel, Bytes(create));
					break;
				}
				case Packet.RequestDestroy:
				{
					if (channel == null) break;
					Buffer destroy = new Buffer();
					Begin(destroy, Packet.ResponseDestroy).Write(reader.ReadUInt32());
					SendToChannel(channel, Bytes(destroy));
					break;
				}
				case Packet.ForwardToAll:
				case Packet.ForwardToAllSaved:
				case Packet.ForwardToOthers:
				case Packet.ForwardToOthersSaved:
				case Packet.ForwardToHost:
				case Packet.Broadcast:
					ForwardRFC(client, packet, buffer.ToArray());
					break;
			}
		}

		/// <summary>
		/// Pass an RFC on, unchanged, to the clients that the target names as seen from the sender: everyone on
		/// the server (Broadcast), the channel's host (Host), or the others in the sender's channel. The sender
		/// itself runs the call for the targets that include it (see TNObject.Send).
		/// </summary>

		private void ForwardRFC (Connection sender, Packet packet, byte[] bytes)
		{
			IEnumerable<Connection> recipients;

			if (packet == Packet.Broadcast) recipients = _clients;
			else if (sender.channel == null) return;
			else if (packet == Packet.ForwardToHost) recipients = new Connection[] { sender.channel.host };
			else recipients = sender.channel.members;

			foreach (Connection client in recipients)
				if (client != sender) client.Send(bytes);
		}
	}
}
