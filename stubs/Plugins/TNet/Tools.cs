// Stand-in for the TNet networking plug-in's Tools: this machine's addresses. It contacts no outside
// service, so the external (internet) address is never learned and never reliable.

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
		/// Whether the external address was learned from an outside service: never, here.
		/// </summary>

		public static bool isExternalIPReliable { get { return false; } }

		/// <summary>
		/// Report this machine's local address, and no external address, at once.
		/// </summary>

		public static void ResolveIPs (OnResolvedIPs callback)
		{
			callback(localAddress, null);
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
