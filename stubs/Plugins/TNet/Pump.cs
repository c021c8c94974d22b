// Part of the TNet networking plug-in's stand-in: what TNManager's own Update does in TNet. A hidden object
// that outlives scene loads hands what arrived from the network to the game once a frame, on the main
// thread: the packets of every connected GameClient, and the LAN lobby's list (LanLobby.Poll) while no online
// lobby client (TcpLobby.cs) keeps it.

using UnityEngine;

namespace TNet
{
	internal class Pump : MonoBehaviour
	{
		private static Pump s_instance;

		/// <summary>
		/// Make the object if it is not there (first use, or after everything was destroyed).
		/// </summary>

		public static void Ensure ()
		{
			if (s_instance != null) return;
			GameObject go = new GameObject("TNManager");
			Object.DontDestroyOnLoad(go);
			s_instance = go.AddComponent<Pump>();
		}

		private void Update ()
		{
			TNManager.RunDelayedCalls();
			GameClient.ProcessAllPackets();
			if (TNLobbyClient.isActive && TNTcpLobbyClient.active == null) LanLobby.Poll();
		}
	}
}
