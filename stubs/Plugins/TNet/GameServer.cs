// Stand-in for the TNet networking plug-in's game server, in-process: it keeps the connected clients of
// this process (GameClient), their channels (members, host, player limit, password, data) and passes
// RFCs, packets and the making and destroying of network objects between them. Started by
// TNServerInstance.Start; nothing listens on a socket.

using System.Collections.Generic;
using System.IO;
using System.Net;

namespace TNet
{
	/// <summary>
	/// This process's game server.
	/// </summary>

	public class GameServer
	{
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
			public GameClient host;
			public System.Collections.Generic.List<GameClient> members = new System.Collections.Generic.List<GameClient>();
		}

		/// <summary>
		/// The server's entry in the lobby's list of known servers (TNLobbyClient.knownServers).
		/// </summary>

		public class LobbyServerLink
		{
			internal ServerList.Entry entry = new ServerList.Entry();

			internal void Start ()
			{
				TNLobbyClient.knownServers.list.Add(entry);
				if (TNLobbyClient.onChange != null) TNLobbyClient.onChange();
			}

			/// <summary>
			/// Take the server off the lobby's list, so that it is no longer offered to players.
			/// </summary>

			public void Stop ()
			{
				if (TNLobbyClient.knownServers.list.Remove(entry) && TNLobbyClient.onChange != null) TNLobbyClient.onChange();
			}
		}

		/// <summary>
		/// Link to the lobby that lists this server.
		/// </summary>

		public LobbyServerLink lobbyLink = new LobbyServerLink();

		/// <summary>
		/// First id of the objects made over the network, above the ids TNObject gives this process's own objects.
		/// </summary>

		private const uint kFirstObjectID = 0x1000000;

		internal int port;
		private System.Collections.Generic.List<GameClient> _clients = new System.Collections.Generic.List<GameClient>();
		private SortedDictionary<int, Channel> _channels = new SortedDictionary<int, Channel>();
		private int _lastPlayerID;
		private uint _lastObjectID = kFirstObjectID - 1;

		internal GameServer (int port)
		{
			this.port = port;
			lobbyLink.entry.name = TNServerInstance.serverName;
			lobbyLink.entry.internalAddress = new IPEndPoint(Tools.localAddress, port);
			lobbyLink.entry.externalAddress = lobbyLink.entry.internalAddress;
			lobbyLink.Start();
		}

		internal void Stop ()
		{
			lobbyLink.Stop();
			foreach (GameClient client in _clients.ToArray()) client.Disconnect();
		}

		/// <summary>
		/// Accept a client: it gets the next player id.
		/// </summary>

		internal int AddClient (GameClient client)
		{
			_clients.Add(client);
			lobbyLink.entry.playerCount = _clients.Count;
			return ++_lastPlayerID;
		}

		internal void RemoveClient (GameClient client)
		{
			LeaveChannel(client);
			_clients.Remove(client);
			lobbyLink.entry.playerCount = _clients.Count;
		}

		/// <summary>
		/// Lowest channel id not in use.
		/// </summary>

		internal int FreeChannelID ()
		{
			int id = 1;
			while (_channels.ContainsKey(id)) ++id;
			return id;
		}

		/// <summary>
		/// Put the client in the channel, creating the channel if it does not exist (the client is then its host).
		/// The client learns the players already there, then they learn of it.
		/// </summary>

		internal void JoinChannel (GameClient client, int channelID, bool persistent, int playerLimit, string password)
		{
			LeaveChannel(client);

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

			if (error != null)
			{
				if (client.onJoinChannel != null) client.onJoinChannel(false, error);
				return;
			}

			if (channel.host == null) channel.host = client;
			client.channel = channel;
			foreach (GameClient other in channel.members) client.players.Add(new Player(other.playerID, other.playerName));
			channel.members.Add(client);

			if (client.onJoinChannel != null) client.onJoinChannel(true, null);

			foreach (GameClient other in channel.members.ToArray())
			{
				if (other == client) continue;
				Player player = new Player(client.playerID, client.playerName);
				other.players.Add(player);
				if (other.onPlayerJoined != null) other.onPlayerJoined(player);
			}
		}

		/// <summary>
		/// Take the client out of its channel: the others lose it from their players, the host passes on,
		/// and an empty channel that is not persistent goes.
		/// </summary>

		internal void LeaveChannel (GameClient client)
		{
			Channel channel = client.channel;
			if (channel == null) return;

			channel.members.Remove(client);
			client.channel = null;
			client.players.Clear();

			if (channel.host == client) channel.host = channel.members.Count > 0 ? channel.members[0] : null;
			if (channel.members.Count == 0 && !channel.persistent) _channels.Remove(channel.id);

			foreach (GameClient other in channel.members.ToArray())
			{
				Player player = other.FindPlayer(client.playerID);
				if (player == null) continue;
				other.players.Remove(player);
				if (other.onPlayerLeft != null) other.onPlayerLeft(player);
			}
		}

		/// <summary>
		/// Give the client's name to the others in its channel; those who knew it by another name hear of the rename.
		/// </summary>

		internal void SyncPlayer (GameClient client)
		{
			if (client.channel == null) return;

			foreach (GameClient other in client.channel.members.ToArray())
			{
				Player player = other.FindPlayer(client.playerID);
				if (player == null || player.name == client.playerName) continue;
				string previous = player.name;
				player.name = client.playerName;
				if (other.onRenamePlayer != null) other.onRenamePlayer(player, previous);
			}
		}

		/// <summary>
		/// Pass an RFC on to the clients that the target names, as seen from the sender: everyone on the
		/// server (Broadcast), the channel's host (Host), or the others in the sender's channel.
		/// The sender itself runs the call for the targets that include it (see TNObject.Send).
		/// </summary>

		internal void ForwardRFC (GameClient sender, Target target, uint objID, byte rfcID, string rfcName, object[] args)
		{
			IEnumerable<GameClient> recipients;

			if (target == Target.Broadcast) recipients = _clients.ToArray();
			else if (sender.channel == null) return;
			else if (target == Target.Host) recipients = new GameClient[] { sender.channel.host };
			else recipients = sender.channel.members.ToArray();

			foreach (GameClient client in recipients)
				if (client != sender && client.onRFC != null) client.onRFC(sender.playerID, objID, rfcID, rfcName, args);
		}

		/// <summary>
		/// Give a new object the next id and have every client of the sender's channel, the sender included, make it.
		/// </summary>

		internal void CreateObject (GameClient sender, int rccID, object[] args)
		{
			uint objID = ++_lastObjectID;

			foreach (GameClient client in sender.channel.members.ToArray())
				if (client.onCreate != null) client.onCreate(rccID, objID, args);
		}

		/// <summary>
		/// Have every client of the sender's channel, the sender included, destroy the object.
		/// </summary>

		internal void DestroyObject (GameClient sender, uint objID)
		{
			foreach (GameClient client in sender.channel.members.ToArray())
				if (client.onDestroy != null) client.onDestroy(objID);
		}

		/// <summary>
		/// Answer a packet from a client.
		/// </summary>

		internal void ReceivePacket (GameClient client, Buffer buffer)
		{
			BinaryReader reader = buffer.BeginReading();
			Packet packet = (Packet)reader.ReadByte();

			if (packet == Packet.RequestChannelList)
			{
				Buffer reply = new Buffer();
				BinaryWriter writer = reply.BeginPacket(Packet.ResponseChannelList);
				System.Collections.Generic.List<Channel> open = new System.Collections.Generic.List<Channel>();
				foreach (Channel channel in _channels.Values) if (!channel.closed) open.Add(channel);

				writer.Write(open.Count);
				foreach (Channel channel in open)
				{
					writer.Write(channel.id);
					writer.Write(channel.members.Count);
					writer.Write(channel.playerLimit);
					writer.Write(!string.IsNullOrEmpty(channel.password));
					writer.Write(channel.data ?? string.Empty);
				}
				reply.EndPacket();
				client.ReceivePacket(reply, new IPEndPoint(IPAddress.Loopback, port));
			}
		}
	}
}
