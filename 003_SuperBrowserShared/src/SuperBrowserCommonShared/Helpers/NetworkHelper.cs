using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace SuperBrowserCommonShared.Helpers
{
    /// <summary>
    /// 本机网络信息
    /// </summary>
    public static class NetworkHelper
    {
        /// <summary>
        /// 是否内网/保留地址：10/8、172.16/12、192.168/16、127/8、169.254/16、100.64/10；无法解析时按内网处理
        /// </summary>
        public static bool IsPrivateIp(string ip)
        {
            // Unparsable text and IPv6 addresses are both treated as private.
            if (!IPAddress.TryParse(ip, out var address) || address.AddressFamily != AddressFamily.InterNetwork)
            {
                return true;
            }
            byte[] b = address.GetAddressBytes();
            return b[0] == 10
                || b[0] == 127
                || (b[0] == 172 && b[1] >= 16 && b[1] <= 31)
                || (b[0] == 192 && b[1] == 168)
                || (b[0] == 169 && b[1] == 254)
                || (b[0] == 100 && b[1] >= 64 && b[1] <= 127);
        }

        /// <summary>
        /// 本机第一块已连接网卡的 IPv4 地址，没有时为 127.0.0.1
        /// </summary>
        public static string LocalHostIp
        {
            get
            {
                // Adapters that are down and loopback adapters are skipped; the first IPv4 address
                // in enumeration order wins, not the one chosen by routing.
                var address = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .Select(u => u.Address)
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                return (address ?? IPAddress.Loopback).ToString();
            }
        }
    }
}
