namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// How a relay's local server speaks to its upstream proxy (HTTP CONNECT or SOCKS5).
    /// </summary>
    public static class ProxyType
    {
        public const string HTTPS = "https";
        public const string Socks5 = "socks5";
    }
}
