/*
 * Defines a network channel type derived from NetChannelBase, whose Start override returns no
 * NetModel whatever arguments it receives.
 */
using SuperBrowser;
using System.Net.Sockets;
using SuperBrowserShared.Model;
using Renci.SshNet;
using System.Management;
using SuperBrowserShared.Model.NetChannel.Channel;
using System.Net.Http;
using System.IO.Compression;

namespace SuperBrowserShared.Model.NetChannel.Channel
{
    public class LocalGatewayConvertChannel: NetChannelBase
    {
       public static readonly string TAG = "LocalGatewayConvertChannel";

        private LocalGatewayConfig mLocalGatewayConfig;

        public LocalGatewayConvertChannel()
        {
            
        }

        public override NetModel Start(string scheme=null, string ip = null, int port = 0, string userName = null, string password = null, string baseProxyType = null, bool startSshServer = false)
        {
            // Every argument is ignored and null comes back, so callers of Start on this channel
            // must handle a null NetModel.
            return null;
        }
    }
}
