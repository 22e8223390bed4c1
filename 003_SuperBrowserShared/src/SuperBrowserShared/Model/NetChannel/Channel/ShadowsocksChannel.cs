using System.Management;
using Newtonsoft.Json;
using SuperBrowserShared.Dao;
using SuperBrowserShared.Model.ChannelApi;
using SuperBrowserShared.Model.NetChannel.ChannelWrapper;
using SuperBrowserShared.Model.Setting;
using SuperBrowserShared.Utils;
using SuperBrowserShared.Vpn.Api;
using SuperBrowserShared.Vpn.Api.Model;

namespace SuperBrowserShared.Model.NetChannel.Channel
{
    public class ShadowsocksChannel : NetChannelBase
    {
        /// <summary>
        /// Fixed name for this channel type, readonly so it cannot be reassigned at run time.
        /// </summary>
        public static readonly string TAG = "ShadowsocksChannel";

        ProxyInfo mProxyInfo;
        private LocalGatewayConfig mlocalGatewayConfig;
        /// <summary>
        /// Local address and port this channel serves on, kept apart from the proxy details.
        /// </summary>
        private string Ip;
        private int Port;
    }
}
