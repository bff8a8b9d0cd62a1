/*
 * Parses a server address as IPv4 or IPv6 from a tagged host string of the form host&&family.
 * getIPType splits that string on "&&" and switches to the IPv6 family only when the tag is
 * "ipv6". GetIPv6 as written always tags "ipv4", so TryParse reports InterNetwork and parses the
 * host unchanged.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using Swift;
using System.Text.RegularExpressions;

namespace TalteBex
{
	public static class Ipv6Support
	{
		public static string GetIPv6(string mHost, int mPort)
		{
            return mHost + "&&ipv4";
        }
		
		private static void getIPType(string serverIp, int serverPorts, out string newServerIp, out AddressFamily mIPType)
		{
			mIPType = AddressFamily.InterNetwork;
			newServerIp = serverIp;
			try
			{
				string mIPv6 = GetIPv6(serverIp, serverPorts);
				if (!string.IsNullOrEmpty(mIPv6))
				{
					string[] m_StrTemp = System.Text.RegularExpressions.Regex.Split(mIPv6, "&&");
					if(m_StrTemp != null && m_StrTemp.Length >= 2 && m_StrTemp[1] == "ipv6")
					{
						newServerIp = m_StrTemp[0];
						mIPType = AddressFamily.InterNetworkV6;
					}
				}
			}
			catch (System.Exception ex)
			{
                LogManager.Instance.Exception(ex);
			}
		}

        /// <summary>
        /// Returns the result of IPAddress.TryParse; a failed parse returns false with address
        /// null, and errors inside getIPType are logged and leave the defaults.
        /// </summary>
        public static bool TryParse(string serverIp, int serverPorts, out IPAddress address, out AddressFamily addressFamily)
        {
            address = null;
            string newServerIp = "";
            addressFamily = AddressFamily.InterNetwork;

			getIPType (serverIp, serverPorts, out newServerIp, out addressFamily);

			if (!string.IsNullOrEmpty(newServerIp))
			{
				serverIp = newServerIp;
			}

            return IPAddress.TryParse(serverIp, out address);
        }
	}
}
