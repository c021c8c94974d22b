// Stand-in for the TNet networking plug-in's Tools: this machine's addresses. It contacts no outside
// service: the games are played on this machine, so its own address serves as the external (internet)
// address too, and counts as reliable.

using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace TNet
{
	/// <summary>
	/// Address helpers.
	/// </summary>

	public static class Tools
	{
		public delegate void OnResolvedIPs (IPAddress local, IPAddress ext);

		/// <summary>
		/// Whether the external address can be relied on: on this machine, always.
		/// </summary>

		public static bool isExternalIPReliable { get { return true; } }

		/// <summary>
		/// Report this machine's address, as its local and its external address, at once.
		/// </summary>

		public static void ResolveIPs (OnResolvedIPs callback)
		{
			callback(localAddress, localAddress);
		}

		/// <summary>
		/// First IPv4 address of a working network interface of this machine, else the loopback address.
		/// </summary>

		internal static IPAddress localAddress
		{
			get
			{
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;

					foreach (UnicastIPAddressInformation info in ni.GetIPProperties().UnicastAddresses)
						if (info.Address.AddressFamily == AddressFamily.InterNetwork) return info.Address;
				}
				return IPAddress.Loopback;
			}
		}
	}
}
