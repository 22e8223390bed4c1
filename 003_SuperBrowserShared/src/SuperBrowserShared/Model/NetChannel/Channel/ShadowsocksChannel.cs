/*
 * A NetChannelBase channel storing proxy details, local gateway settings and an address with port.
 */
using System.Management;
using Newtonsoft.Json;

namespace SuperBrowserShared.Model.NetChannel.Channel
{
    public class ShadowsocksChannel : NetChannelBase
    {
        /// <summary>
        /// Static and readonly, so every instance shares this one name string.
        /// </summary>
        public static readonly string TAG = "ShadowsocksChannel";

        ProxyInfo mProxyInfo;
        private LocalGatewayConfig mlocalGatewayConfig;
        private string Ip;
        private int Port;
    }
}
