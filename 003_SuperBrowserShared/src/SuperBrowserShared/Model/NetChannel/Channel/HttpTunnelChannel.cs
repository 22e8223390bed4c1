using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.NetChannel.Channel
{
    /// <summary>
    /// An HTTP tunnel. Through a super proxy (relay host) the browser goes to the relay, and the
    /// target proxy is handed on in Extended's "proxy_list".
    /// </summary>
    public class HttpTunnelChannel : HttpProxyChannel
    {
        private ProxyInfo mSuperProxy;

        public bool UseWithDebugger { get; set; }

        public static HttpTunnelChannel NewHttpTunnelChannelInstance(string browserId, ProxyInfo proxyInfo)
        {
            return new HttpTunnelChannel { mBrowserId = browserId, mProxyInfo = proxyInfo };
        }

        public static HttpTunnelChannel NewHttpTunnelSuperProxyChannelInstance(string browserId, ProxyInfo proxyInfo, string host, int port, string userName, string password)
        {
            return new HttpTunnelChannel { mBrowserId = browserId, mProxyInfo = proxyInfo, mSuperProxy = new ProxyInfo("http", host, port, userName, password) };
        }

        public override NetModel Start(string scheme = null, string ip = null, int port = 0, string userName = null, string password = null, string baseProxyType = null, bool startSshServer = false)
        {
            var target = base.Start();
            if (mSuperProxy == null)
            {
                return target;
            }
            var relay = HttpProxyChannel.NewHttpPorxyChannelInstance(mBrowserId, mSuperProxy).Start();
            relay.Extended = new JObject { ["proxy_list"] = new JArray(new JObject { ["ip"] = target.Ip, ["port"] = target.Port, ["username"] = target.Username, ["password"] = target.Password }) };
            return relay;
        }
    }
}
