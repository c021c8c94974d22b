using UnityEngine;
using TNet;

/// <summary>
/// The game's front to TNet: the connection, this player, the channel's other players, the names
/// the game is listed under, and the objects made and destroyed on every client of the channel.
/// </summary>
public static class NetworkController
{
	#region Constants

	private const string kKeyLobbyServer = "Network_LobbyServer";

	#endregion

	#region Connection

	/// <summary>
	/// Connected and inside a game's channel: a network game (or its lobby) is on.
	/// </summary>
	public static bool IsNetGameConnected
	{
		get { return TNManager.isConnected && TNManager.isInChannel; }
	}

	/// <summary>
	/// Connected to a server, in a channel or not.
	/// </summary>
	public static bool IsConnected
	{
		get { return TNManager.isConnected; }
	}

	/// <summary>
	/// Address ("host:port") of the online lobby server. A setting (PlayerPrefs); unless it is
	/// changed it is the online server stand-in's lobby port on this machine.
	/// </summary>
	public static string LobbyServerAddress
	{
		get { return PlayerPrefs.GetString(kKeyLobbyServer, "127.0.0.1:5129"); }
	}

	/// <summary>
	/// Seconds the server keeps this connection while it hears nothing from it, e.g. while a
	/// level loads.
	/// </summary>
	public static void SetTimeout(int seconds)
	{
		TNManager.SetTimeout(seconds);
	}

	public static void Disconnect()
	{
		TNManager.Disconnect();
	}

	public static void LeaveChannel()
	{
		TNManager.LeaveChannel();
	}

	/// <summary>
	/// No one else can join the channel, and it is no longer listed.
	/// </summary>
	public static void CloseChannel()
	{
		TNManager.CloseChannel();
	}

	#endregion

	#region Players

	/// <summary>
	/// This player's id on the server.
	/// </summary>
	public static int PlayerId
	{
		get { return TNManager.playerID; }
	}

	/// <summary>
	/// This player's name; the other players of the channel learn of a change.
	/// </summary>
	public static string PlayerName
	{
		get { return TNManager.playerName; }
		set { TNManager.playerName = value; }
	}

	/// <summary>
	/// The other players of the channel.
	/// </summary>
	public static TNet.List<Player> Players
	{
		get { return TNManager.players; }
	}

	#endregion

	#region Game Names

	/// <summary>
	/// The name the game server on this device is listed under on the local network.
	/// </summary>
	public static string GameName
	{
		get { return TNServerInstance.serverName; }
		set { TNServerInstance.serverName = value; }
	}

	/// <summary>
	/// The name of the game this device hosts online.
	/// </summary>
	public static string OnlineGameName { get; set; }

	/// <summary>
	/// Whether the online lobby browser is connected and listing games.
	/// </summary>
	public static bool OnlineLobbyEnabled { get; set; }

	#endregion

	#region Device

	/// <summary>
	/// The device's sleep timeout: SleepTimeout.NeverSleep, SleepTimeout.SystemSetting or seconds.
	/// </summary>
	public static int ScreenTimeout
	{
		get { return Screen.sleepTimeout; }
		set { Screen.sleepTimeout = value; }
	}

	#endregion

	#region Network Objects

	/// <summary>
	/// Makes an object on every client of the channel, this one included: each calls the creation
	/// function with this id (NetworkLookups.GameObject) with the values given.
	/// </summary>
	public static void CreateEx(int rccID, bool persistent, params object[] objs)
	{
		TNManager.CreateEx(rccID, persistent, objs);
	}

	/// <summary>
	/// Destroys the object on every client of the channel; outside a network game, here only.
	/// </summary>
	public static void Destroy(GameObject go)
	{
		TNManager.Destroy(go);
	}

	/// <summary>
	/// Builds a deployed unit on this client: its prefab is instantiated under the units' parent
	/// and put on its hex for its player. The unit takes the object's network id as its UID on
	/// Start, so it is the same unit on every client.
	/// </summary>
	[RCC(NetworkLookups.GameObject.NetObj_Unit)]
	private static GameObject CreateUnit(string prefabPath, int playerID, int hexIndex1D)
	{
		GameObject prefab = Resources.Load<GameObject>(prefabPath);
		if (prefab == null)
		{
			DebugBehaviour.LogError("NetworkController - Failed to load " + prefabPath);
			return null;
		}

		GameObject instance = Object.Instantiate(prefab) as GameObject;
		UnitController unit = instance.GetComponent<UnitController>();
		if (unit == null)
		{
			DebugBehaviour.LogError("NetworkController - No unit controller found on " + prefabPath);
			Object.Destroy(instance);
			return null;
		}

		instance.transform.parent = GameController.Instance.UnitsParentTransform;
		unit.Initialize(HexBoard.GetHex(hexIndex1D), playerID);
		return instance;
	}

	#endregion
}
