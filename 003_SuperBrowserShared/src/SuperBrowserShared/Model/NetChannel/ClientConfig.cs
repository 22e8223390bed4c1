using System;
using System.Net.Sockets;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// Settings of the group lines (GroupChannel): the line-election server (ElectLineUrl, initIpUrl), the check hosts
    /// ("host:port") probed while a line is tested, the helper programs and the fields of the election request. No address
    /// is set here: the program (or a test) sets them before a group line starts.
    /// </summary>
    public static class ClientConfig
    {
        public static string ElectLineUrl { get; set; }
        public static string initIpUrl { get; set; }
        public static string CheckHttp { get; set; }
        public static string CheckHttps { get; set; }
        /// <summary>v2ray's command, beside the exe</summary>
        public static string V2RayPath { get; set; } = "v2ray.exe";
        /// <summary>the socks proxy program's process name; http2SocksOpen ("True") sets it as the socks-to-http converter's server</summary>
        public static string socksProxy { get; set; } = "gost";
        public static string http2SocksOpen { get; set; } = "False";
        public static string defaultIp { get; set; } = "127.0.0.1";
        public static bool CloseMainLine { get; set; }
        public static int MaxFreeMode { get; set; }
        public static string electError { get; set; } = "";
        public static string keyAwm2 { get; set; } = "";
        public static string httpSuccessTimeout { get; set; } = "3000";
        public static string httpFailureTimeout { get; set; } = "3000";

        /// <summary>
        /// Whether address:port takes a TCP connection within 3 s.
        /// </summary>
        public static bool IsNetOK(string address, int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    return client.ConnectAsync(address, port).Wait(3000) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
