// Stand-in for the TNet networking plug-in's GameClient: one connection to this process's game server
// (GameServer.cs). TNManager.client is this process's own connection; another GameClient made in the same
// process is a second player (a guest joining the host's channel, or a host that this process joins).

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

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

		internal GameServer.Channel channel;

		private GameServer _server;
		private int _playerID = 1;
		private string _playerName = "Guest";
		private List<Player> _players = new List<Player>();
		private Dictionary<Packet, OnPacket> _packetHandlers = new Dictionary<Packet, OnPacket>();
		private Buffer _sending;
		private int _timeout;

		/// <summary>Whether connected to a server.</summary>
		public bool isConnected { get { return _server != null; } }

		/// <summary>Whether in a channel.</summary>
		public bool isInChannel { get { return channel != null; } }

		/// <summary>Id of the channel this client is in, 0 when none.</summary>
		public int channelID { get { return channel != null ? channel.id : 0; } }

		/// <summary>Whether this client hosts its channel (alone, it is its own host).</summary>
		public bool isHosting { get { return channel == null || channel.host == this; } }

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
				if (_server != null) _server.SyncPlayer(this);
			}
		}

		/// <summary>
		/// Seconds the server keeps this connection while it hears nothing from it (0 until set). A connection to
		/// the in-process server is never silent, so it is never dropped for it.
		/// </summary>
		public int timeout { get { return _timeout; } }

		/// <summary>Data of the channel this client is in (set by its players, listed with the channel).</summary>
		public string channelData
		{
			get { return channel != null ? channel.data : null; }
			set { if (channel != null) channel.data = value; }
		}

		/// <summary>
		/// Connect to "host:port". Succeeds when the host is this machine and this process runs a server on that port.
		/// </summary>

		public void Connect (string address)
		{
			Disconnect();

			int colon = address.LastIndexOf(':');
			int port;
			GameServer server = TNServerInstance.game;

			if (colon < 0 || !int.TryParse(address.Substring(colon + 1), out port) ||
				!Tools.IsThisMachine(address.Substring(0, colon).Trim('[', ']')) ||
				server == null || server.port != port)
			{
				if (onConnect != null) onConnect(false, "Unable to connect to " + address);
				return;
			}

			_server = server;
			_playerID = server.AddClient(this);
			if (onConnect != null) onConnect(true, null);
		}

		/// <summary>
		/// Leave the channel and close the connection.
		/// </summary>

		public void Disconnect ()
		{
			if (_server == null) return;
			_server.RemoveClient(this);
			_server = null;
			if (onDisconnect != null) onDisconnect();
		}

		/// <summary>
		/// Join the channel with the given id, creating it (with these settings) if it does not exist.
		/// The level name is not used: every caller passes none.
		/// </summary>

		public void JoinChannel (int channelID, string levelName, bool persistent, int playerLimit, string password)
		{
			if (_server == null)
			{
				if (onJoinChannel != null) onJoinChannel(false, "Not connected");
				return;
			}
			_server.JoinChannel(this, channelID, persistent, playerLimit, password);
		}

		/// <summary>
		/// Create a new channel with the given settings and join it as its host.
		/// </summary>

		public void CreateChannel (string levelName, bool persistent, int playerLimit, string password)
		{
			JoinChannel(_server != null ? _server.FreeChannelID() : 0, levelName, persistent, playerLimit, password);
		}

		/// <summary>
		/// Leave the current channel.
		/// </summary>

		public void LeaveChannel ()
		{
			if (_server != null) _server.LeaveChannel(this);
		}

		/// <summary>
		/// Close the current channel to players who have not joined it yet; it is no longer listed.
		/// </summary>

		public void CloseChannel ()
		{
			if (channel != null) channel.closed = true;
		}

		/// <summary>
		/// Send this player's data (its name) to the others in the channel.
		/// </summary>

		public void SyncPlayerData ()
		{
			if (_server != null) _server.SyncPlayer(this);
		}

		/// <summary>
		/// Set how long the server keeps this connection while it is silent.
		/// </summary>

		public void SetTimeout (int seconds)
		{
			_timeout = seconds;
		}

		/// <summary>
		/// Make an object on every client of the channel, this one included (see GameServer.CreateObject).
		/// Every object lives until it is destroyed, as a persistent one does. Dropped when not in a channel.
		/// </summary>

		public void CreateEx (int rccID, bool persistent, object[] objs)
		{
			if (channel != null) _server.CreateObject(this, rccID, objs);
		}

		/// <summary>
		/// Destroy the object with the given id on every client of the channel. Dropped when not in a channel.
		/// </summary>

		public void DestroyObject (uint objID)
		{
			if (channel != null) _server.DestroyObject(this, objID);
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
			if (_server != null) _server.ReceivePacket(this, buffer);
		}

		/// <summary>
		/// Send an RFC for the object with the given id to the players the target names (see GameServer.ForwardRFC).
		/// </summary>

		public void SendRFC (Target target, uint objID, byte rfcID, string rfcName, params object[] args)
		{
			if (_server != null) _server.ForwardRFC(this, target, objID, rfcID, rfcName, args);
		}

		internal Player FindPlayer (int id)
		{
			foreach (Player player in _players) if (player.id == id) return player;
			return null;
		}

		internal void ReceivePacket (Buffer buffer, IPEndPoint source)
		{
			BinaryReader reader = buffer.BeginReading();
			Packet packet = (Packet)reader.ReadByte();
			OnPacket handler;
			if (_packetHandlers.TryGetValue(packet, out handler)) handler(packet, reader, source);
		}
	}
}
