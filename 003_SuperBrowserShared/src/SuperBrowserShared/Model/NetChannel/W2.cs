namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The socks-to-http converter's setting: the socks server it converts (used when ClientConfig.http2SocksOpen is on).
    /// </summary>
    public static class W2
    {
        public static string Server { get; private set; }

        public static void W2_V2RaySetServer(string ip, string port)
        {
            Server = ip + ":" + port;
        }
    }
}
