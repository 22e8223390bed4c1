
/*
 * A NetChannelBase channel with the same fields as ShadowsocksChannel, differing only in its TAG
 * value.
 */
namespace SuperBrowserShared.Model.NetChannel.Channel
{
    public class VlessChannel : NetChannelBase
    {
        public static readonly string TAG = "VlessChannel";

        ProxyInfo mProxyInfo;
        private LocalGatewayConfig mlocalGatewayConfig;
        private string Ip;
        private int Port;
    }
}
