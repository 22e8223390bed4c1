namespace SuperBrowserShared.Model.NetChannel.Channel
{
    /// <summary>
    /// A plain HTTP proxy: the browser goes straight to the proxy with its credentials.
    /// </summary>
    public class HttpProxyChannel : NetChannelBase
    {
        protected ProxyInfo mProxyInfo;
        protected string mBrowserId;

        public static HttpProxyChannel NewHttpPorxyChannelInstance(string browserId, ProxyInfo proxyInfo)
        {
            return new HttpProxyChannel { mBrowserId = browserId, mProxyInfo = proxyInfo };
        }

        public override NetModel Start(string scheme = null, string ip = null, int port = 0, string userName = null, string password = null, string baseProxyType = null, bool startSshServer = false)
        {
            return new NetModel { Scheme = "http", Ip = mProxyInfo.Ip, Port = mProxyInfo.Port ?? 0, Username = mProxyInfo.Username, Password = mProxyInfo.Password };
        }
    }
}
