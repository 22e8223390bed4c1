using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace SuperBrowserShared.Model.NetChannel
{
    public static class IPTools
    {
        /// <summary>
        /// The first IPv4 address of an interface that is up and not loopback; 127.0.0.1 without one.
        /// </summary>
        public static string GetLocalIPV4Address()
        {
            var address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            return address?.Address.ToString() ?? "127.0.0.1";
        }
    }
}
