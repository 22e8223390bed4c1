namespace SuperBrowserShared.Network
{
    /// <summary>
    /// data\manual\devServer.xml: the addresses of a development server, which override the configured ones.
    /// </summary>
    public class DevServerInfo
    {
        public string SGBaseApi;

        public string RPALogApi;
    }
}
