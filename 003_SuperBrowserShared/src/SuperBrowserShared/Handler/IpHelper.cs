using SuperBrowserShared.Model.NetChannel;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace SuperBrowserShared.Handler
{
    public static class IpHelper
    {
        public static string GetLocalIpv4()
        {
            return IPTools.GetLocalIPV4Address();
        }

        /// <summary>
        /// The local IPv4 address the system routes to remote through (no packet is sent).
        /// </summary>
        public static string GetNetLocalIpV4(IPAddress remote)
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Connect(remote, 80);
                return ((IPEndPoint)socket.LocalEndPoint).Address.ToString();
            }
        }

        /// <summary>
        /// Counts each specific local IPv4 address that a TCP listener is bound to.
        /// </summary>
        public static void GetListenLocalIpv4(ConcurrentDictionary<string, int> localIpMap)
        {
            foreach (var endPoint in IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners()
                .Where(e => e.AddressFamily == AddressFamily.InterNetwork && !e.Address.Equals(IPAddress.Any)))
                localIpMap.AddOrUpdate(endPoint.Address.ToString(), 1, (x, old) => old + 1);
        }
    }
}
