// Stand-in for the TNet networking plug-in's TCP lobby, the online lobby: a lobby server listening on a TCP
// port of this machine lists the game servers linked to it (TcpLobbyServerLink), with their names and
// player counts as they are when asked; the TNTcpLobbyClient component, while enabled, asks it every second
// and keeps TNLobbyClient.knownServers to its answer, calling TNLobbyClient.onChange when that changes.
// On the connection each packet is framed as between a game server and its clients (Buffer.cs): the client
// sends RequestServerList, the lobby answers ResponseServerList with int count, then for each server its
// string name, int playerCount and int tcpPort (on the lobby's own address).

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TNet;
using Buffer = TNet.Buffer;
using UnityEngine;

namespace TNet
{
	/// <summary>
	/// Lobby server: lists the game servers linked to it to whoever asks on its TCP port.
	/// </summary>

	public class TcpLobbyServer
	{
		private TcpListener _listener;
		private System.Collections.Generic.List<GameServer> _servers = new System.Collections.Generic.List<GameServer>();

		/// <summary>
		/// Port the lobby listens on (the one given, or the free one chosen for port 0).
		/// </summary>

		public int port { get { return _listener != null ? ((IPEndPoint)_listener.LocalEndpoint).Port : 0; } }

		/// <summary>
		/// Listen on the given TCP port of the loopback address (0: a free port). False when the port is taken.
		/// </summary>

		public bool Start (int tcpPort)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, tcpPort);
			try
			{
				listener.Start();
			}
			catch (SocketException)
			{
				return false;
			}
			_listener = listener;
			Thread thread = new Thread(Accept);
			thread.IsBackground = true;
			thread.Start();
			return true;
		}

		/// <summary>
		/// Stop listening; the clients see the lobby go.
		/// </summary>

		public void Stop ()
		{
			if (_listener == null) return;
			_listener.Stop();
			_listener = null;
		}

		internal void Add (GameServer server) { lock (_servers) if (!_servers.Contains(server)) _servers.Add(server); }

		internal void Remove (GameServer server) { lock (_servers) _servers.Remove(server); }

		private void Accept ()
		{
			TcpListener listener = _listener;
			try
			{
				for (;;)
				{
					TcpClient tcp = listener.AcceptTcpClient();
					Thread thread = new Thread(delegate() { Answer(tcp); });
					thread.IsBackground = true;
					thread.Start();
				}
			}
			catch (Exception) { }
		}

		private void Answer (TcpClient tcp)
		{
			using (tcp)
			{
				try
				{
					NetworkStream stream = tcp.GetStream();
					for (Buffer question = Buffer.ReadFrame(stream); question != null; question = Buffer.ReadFrame(stream))
					{
						if ((Packet)question.BeginReading().ReadByte() != Packet.RequestServerList) continue;

						Buffer answer = new Buffer();
						BinaryWriter writer = answer.BeginPacket(Packet.ResponseServerList);
						lock (_servers)
						{
							writer.Write(_servers.Count);
							foreach (GameServer server in _servers)
							{
								writer.Write(server.name ?? string.Empty);
								writer.Write(server.playerCount);
								writer.Write(server.tcpPort);
							}
						}
						answer.EndPacket();
						Buffer.WriteFrame(stream, answer.ToArray());
					}
				}
				catch (Exception) { }
			}
		}
	}

	/// <summary>
	/// A game server's link to a lobby server of the same program: while the game server runs, the lobby lists it.
	/// </summary>

	public class TcpLobbyServerLink : GameServer.LobbyServerLink
	{
		private GameServer _game;
		private TcpLobbyServer _lobby;

		public TcpLobbyServerLink (GameServer game, TcpLobbyServer lobby) : base(game)
		{
			_game = game;
			_lobby = lobby;
		}

		internal override void Start () { _lobby.Add(_game); }

		public override void Stop () { _lobby.Remove(_game); }
	}
}

/// <summary>
/// The online lobby's client: while enabled, TNLobbyClient's list is the game servers that the lobby server
/// at remoteAddress lists (none while it cannot be reached), in place of the LAN lobby's, which come back after.
/// </summary>

public class TNTcpLobbyClient : MonoBehaviour
{
	/// <summary>
	/// Milliseconds between two questions to the lobby server.
	/// </summary>

	private const int kAskMilliseconds = 1000;

	/// <summary>
	/// The enabled TCP lobby client, or null: then the LAN lobby is used.
	/// </summary>

	internal static TNTcpLobbyClient active;

	/// <summary>
	/// Address ("host:port") of the lobby server.
	/// </summary>

	public string remoteAddress;

	private volatile int _asks;
	private volatile ServerList.Entry[] _answer = new ServerList.Entry[0];
	private ServerList.Entry[] _listed = new ServerList.Entry[0];
	private ServerList.Entry[] _aside = new ServerList.Entry[0];

	private void OnEnable ()
	{
		// The LAN lobby's servers are put aside while this list shows.
		List<ServerList.Entry> list = TNLobbyClient.knownServers.list;
		_aside = new ServerList.Entry[list.Count];
		for (int i = 0; i < _aside.Length; ++i) _aside[i] = list[i];
		list.Clear();
		active = this;
		int ask = ++_asks;
		string address = remoteAddress;
		Thread thread = new Thread(delegate() { Ask(address, ask); });
		thread.IsBackground = true;
		thread.Start();
	}

	private void OnDisable ()
	{
		++_asks;
		if (active == this) active = null;
		_answer = new ServerList.Entry[0];
		Show();
		foreach (ServerList.Entry entry in _aside) TNLobbyClient.knownServers.list.Add(entry);
		if (_aside.Length > 0 && TNLobbyClient.onChange != null) TNLobbyClient.onChange();
		_aside = new ServerList.Entry[0];
	}

	private void Update ()
	{
		Show();
	}

	/// <summary>
	/// Put the lobby's last answer in the list in place of the one shown before, and say so when it changed.
	/// </summary>

	private void Show ()
	{
		ServerList.Entry[] answer = _answer;
		bool same = answer.Length == _listed.Length;
		for (int i = 0; same && i < answer.Length; ++i)
		{
			same = answer[i].name == _listed[i].name && answer[i].playerCount == _listed[i].playerCount
				&& answer[i].externalAddress.Equals(_listed[i].externalAddress);
		}
		if (same) return;

		List<ServerList.Entry> list = TNLobbyClient.knownServers.list;
		foreach (ServerList.Entry entry in _listed) list.Remove(entry);
		foreach (ServerList.Entry entry in answer) list.Add(entry);
		_listed = answer;
		if (TNLobbyClient.onChange != null) TNLobbyClient.onChange();
	}

	/// <summary>
	/// Ask the lobby server every second, connecting again after it could not be reached, until disabled
	/// (or enabled again: a new ask).
	/// </summary>

	private void Ask (string address, int ask)
	{
		while (ask == _asks)
		{
			try
			{
				int colon = address.LastIndexOf(':');
				IPAddress host = Dns.GetHostAddresses(address.Substring(0, colon).Trim('[', ']'))[0];
				using (TcpClient tcp = new TcpClient(host.AddressFamily))
				{
					if (!tcp.ConnectAsync(host, int.Parse(address.Substring(colon + 1))).Wait(kAskMilliseconds)) throw new TimeoutException();
					NetworkStream stream = tcp.GetStream();
					stream.ReadTimeout = 5 * kAskMilliseconds;

					while (ask == _asks)
					{
						Buffer question = new Buffer();
						question.BeginPacket(Packet.RequestServerList);
						question.EndPacket();
						Buffer.WriteFrame(stream, question.ToArray());

						Buffer reply = Buffer.ReadFrame(stream);
						if (reply == null) throw new EndOfStreamException();
						BinaryReader reader = reply.BeginReading();
						if ((Packet)reader.ReadByte() != Packet.ResponseServerList) throw new InvalidDataException();

						ServerList.Entry[] answer = new ServerList.Entry[reader.ReadInt32()];
						for (int i = 0; i < answer.Length; ++i)
						{
							answer[i] = new ServerList.Entry();
							answer[i].name = reader.ReadString();
							answer[i].playerCount = reader.ReadInt32();
							answer[i].internalAddress = new IPEndPoint(host, reader.ReadInt32());
							answer[i].externalAddress = answer[i].internalAddress;
						}
						if (ask == _asks) _answer = answer;
						Thread.Sleep(kAskMilliseconds);
					}
				}
			}
			catch (Exception)
			{
				if (ask == _asks) _answer = new ServerList.Entry[0];
				Thread.Sleep(kAskMilliseconds);
			}
		}
	}
}
