// Stand-in for the TNet networking plug-in's LAN lobby: how game servers on the local network find each
// other, here on this machine. A hosting game server answers on a UDP port of the loopback address
// (Responder, started by its lobby link); each program's lobby client asks there twice a second and keeps
// TNLobbyClient.knownServers to the servers that answered lately, calling TNLobbyClient.onChange when the
// list changes (Poll, on the main thread between frames). A server that stops answering leaves the list.

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TNet
{
	/// <summary>
	/// LAN discovery on this machine over UDP.
	/// </summary>

	public static class LanLobby
	{
		/// <summary>
		/// UDP port of the loopback address where a hosting game server answers the lobby clients.
		/// </summary>

		public static int port = 5128;

		/// <summary>
		/// Seconds between two questions of a lobby client.
		/// </summary>

		private const double kAskSeconds = 0.5;

		/// <summary>
		/// Seconds after which a server that has not answered leaves the list.
		/// </summary>

		private const double kForgetSeconds = 2.0;

		private static Socket s_socket;
		private static int s_socketPort;
		private static DateTime s_nextAsk;
		private static System.Collections.Generic.Dictionary<ServerList.Entry, DateTime> s_heard =
			new System.Collections.Generic.Dictionary<ServerList.Entry, DateTime>();

		#region Game server side

		/// <summary>
		/// Answers the lobby clients' questions with the game server's name, player count and port.
		/// </summary>

		internal class Responder
		{
			private Socket _socket;

			/// <summary>
			/// Answer for the server on the lobby port; none when another server on this machine holds the port.
			/// </summary>

			public static Responder Start (GameServer server)
			{
				Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				try
				{
					socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
				}
				catch (SocketException)
				{
					socket.Close();
					UnityEngine.Debug.LogWarning("TNet: another game server on this machine answers the LAN lobby on UDP port " + port);
					return null;
				}

				Responder responder = new Responder();
				responder._socket = socket;
				Thread thread = new Thread(delegate() { responder.Answer(server); });
				thread.IsBackground = true;
				thread.Start();
				return responder;
			}

			public void Stop () { _socket.Close(); }

			private void Answer (GameServer server)
			{
				byte[] question = new byte[16];

				for (;;)
				{
					EndPoint asker = new IPEndPoint(IPAddress.Any, 0);
					try
					{
						int size = _socket.ReceiveFrom(question, ref asker);
						if (size < 1 || question[0] != (byte)Packet.RequestServerList) continue;

						Buffer answer = new Buffer();
						BinaryWriter writer = answer.BeginPacket(Packet.ResponseServerList);
						writer.Write(server.name ?? string.Empty);
						writer.Write(server.playerCount);
						writer.Write(server.tcpPort);
						answer.EndPacket();
						_socket.SendTo(answer.ToArray(), asker);
					}
					catch (ObjectDisposedException) { return; }
					catch (SocketException)
					{
						if (!_socket.IsBound) return;
					}
				}
			}
		}

		#endregion

		#region Lobby client side

		/// <summary>
		/// Ask the game servers twice a second, take in their answers and forget those that went quiet (all of
		/// them when the lobby moves to another port).
		/// </summary>

		internal static void Poll ()
		{
			DateTime now = DateTime.UtcNow;
			bool changed = false;

			if (s_socket == null || s_socketPort != port)
			{
				if (s_socket != null) s_socket.Close();
				s_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				s_socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
				s_socket.Blocking = false;
				s_socketPort = port;
				foreach (ServerList.Entry entry in new System.Collections.Generic.List<ServerList.Entry>(s_heard.Keys)) s_heard[entry] = DateTime.MinValue;
			}

			if (now >= s_nextAsk)
			{
				s_nextAsk = now.AddSeconds(kAskSeconds);
				try { s_socket.SendTo(new byte[] { (byte)Packet.RequestServerList }, new IPEndPoint(IPAddress.Loopback, port)); }
				catch (SocketException) { }
			}

			byte[] bytes = new byte[1024];
			for (;;)
			{
				EndPoint source = new IPEndPoint(IPAddress.Any, 0);
				int size;
				try
				{
					if (s_socket.Available == 0) break;
					size = s_socket.ReceiveFrom(bytes, ref source);
				}
				catch (SocketException)
				{
					// Nobody answers on the port (the last question was refused); ask again later.
					break;
				}
				if (size < 1 || bytes[0] != (byte)Packet.ResponseServerList) continue;

				BinaryReader reader = new BinaryReader(new MemoryStream(bytes, 1, size - 1));
				string name = reader.ReadString();
				int playerCount = reader.ReadInt32();
				IPEndPoint address = new IPEndPoint(((IPEndPoint)source).Address, reader.ReadInt32());
				changed |= Heard(name, playerCount, address, now);
			}

			foreach (ServerList.Entry entry in new System.Collections.Generic.List<ServerList.Entry>(s_heard.Keys))
			{
				if ((now - s_heard[entry]).TotalSeconds < kForgetSeconds) continue;
				s_heard.Remove(entry);
				TNLobbyClient.knownServers.list.Remove(entry);
				changed = true;
			}

			if (changed && TNLobbyClient.onChange != null) TNLobbyClient.onChange();
		}

		/// <summary>
		/// A server answered: add it to the list, or update its entry. Returns whether the list changed.
		/// </summary>

		private static bool Heard (string name, int playerCount, IPEndPoint address, DateTime now)
		{
			foreach (ServerList.Entry entry in s_heard.Keys)
			{
				if (!entry.internalAddress.Equals(address)) continue;
				s_heard[entry] = now;
				if (entry.name == name && entry.playerCount == playerCount) return false;
				entry.name = name;
				entry.playerCount = playerCount;
				return true;
			}

			ServerList.Entry added = new ServerList.Entry();
			added.name = name;
			added.playerCount = playerCount;
			added.internalAddress = address;
			added.externalAddress = address;
			s_heard[added] = now;
			TNLobbyClient.knownServers.list.Add(added);
			return true;
		}

		#endregion
	}
}
