// Stand-in for the game's online server, on this machine: the TNet stand-in's lobby server (on the port that
// the game's setting Network_LobbyServer names, 5129 unless changed) lists the TNet stand-in's game server
// running beside it (on a free port), where online games are hosted and joined as channels; and a small
// HTTP server on 127.0.0.1 (port 5126, the game's setting Network_VersionUrl) answers GET /version.txt with
// the text of version.txt beside this program, the published build number, read at each request.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using TNet;

public static class Program
{
	const int kLobbyPort = 5129;
	const int kVersionPort = 5126;
	const string kVersionFile = "version.txt";

	/// <summary>
	/// Options: --lobby-port N and --version-port N. Runs until stopped (Ctrl+C).
	/// </summary>
	public static int Main(string[] args)
	{
		int lobbyPort = kLobbyPort;
		int versionPort = kVersionPort;
		for (int i = 0; i < args.Length; i += 2)
		{
			int value;
			if (i + 1 == args.Length || !int.TryParse(args[i + 1], NumberStyles.None, CultureInfo.InvariantCulture, out value)
				|| (args[i] != "--lobby-port" && args[i] != "--version-port"))
			{
				Console.Error.WriteLine("usage: OnlineServer [--lobby-port N] [--version-port N]");
				return 1;
			}
			if (args[i] == "--lobby-port")
			{
				lobbyPort = value;
			}
			else
			{
				versionPort = value;
			}
		}

		TcpLobbyServer lobby = new TcpLobbyServer();
		GameServer game = new GameServer();
		game.name = "Online Server";
		game.lobbyLink = new TcpLobbyServerLink(game, lobby);
		HttpListener http = new HttpListener();
		http.Prefixes.Add("http://127.0.0.1:" + versionPort + "/");
		if (!lobby.Start(lobbyPort) || !game.Start(0))
		{
			Console.Error.WriteLine("Online server stand-in: TCP port " + lobbyPort + " of 127.0.0.1 is taken.");
			return 1;
		}
		try
		{
			http.Start();
		}
		catch (HttpListenerException e)
		{
			Console.Error.WriteLine("Online server stand-in: port " + versionPort + ": " + e.Message);
			return 1;
		}

		string versionPath = Path.Combine(AppContext.BaseDirectory, kVersionFile);
		Console.WriteLine("Online server stand-in (in place of the game's online server), on this machine:");
		Console.WriteLine("  lobby server   127.0.0.1:" + lobbyPort + " (Network_LobbyServer), listing the game server 127.0.0.1:" + game.tcpPort);
		Console.WriteLine("  version file   http://127.0.0.1:" + versionPort + "/" + kVersionFile + " (Network_VersionUrl): " + versionPath);
		Console.WriteLine("Stop it with Ctrl+C.");

		for (;;)
		{
			HttpListenerContext context = http.GetContext();
			HttpListenerResponse response = context.Response;
			byte[] body = new byte[0];
			if (context.Request.HttpMethod != "GET" || context.Request.Url.AbsolutePath != "/" + kVersionFile)
			{
				response.StatusCode = 404;
			}
			else
			{
				try
				{
					body = Encoding.UTF8.GetBytes(File.ReadAllText(versionPath));
				}
				catch (IOException)
				{
					response.StatusCode = 404;
				}
			}
			Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + ": " + response.StatusCode
				+ (response.StatusCode == 200 ? " " + Encoding.UTF8.GetString(body).Trim() : ""));
			response.ContentType = "text/plain";
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}
	}
}
