namespace SuperBrowserShared.Model.NetChannel
{
    public static class HttpTools
    {
        /// <summary>
        /// Pings a check host ("host:port" or a URL) with an HTTP GET; whether it answered within timeout ms.
        /// </summary>
        public static bool srping(string url, int timeout)
        {
            return !string.IsNullOrEmpty(url) && SocketChannelClient.HttpingLine(url, timeout, "http");
        }
    }
}
