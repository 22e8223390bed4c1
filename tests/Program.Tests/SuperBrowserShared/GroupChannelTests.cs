using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using SuperBrowserShared.Model.NetChannel;
using SuperBrowserShared.Model.NetChannel.Channel;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // A group line: the line-election server (VendorServer) names the line's node (a forwarder), the channel starts
    // gost to it and LocProxy (stand-ins beside the tests) in front, and the browser's endpoint reaches the site.
    public class GroupChannelTests
    {
        [Fact]
        public void GroupLineComesUpThroughTheElectedNodeAndTheLocalProxies()
        {
            var node = new StandIn.Forwarder("127.0.0.1", 0);
            var site = new StandIn.Forwarder("127.0.0.1", 0) { Api = (method, path, body) => "hello " + path };
            using (var vendor = new VendorServer.VendorServer(SshServer.FreePort()))
            {
                new WebClient().UploadString(vendor.Url + "/line/us21", "PUT", "127.0.0.1:" + node.Port);
                ClientConfig.ElectLineUrl = vendor.Url + "/line/elect";
                ClientConfig.CheckHttp = ClientConfig.CheckHttps = new Uri(vendor.Url).Authority;
                GroupChannel.lineInfoMap["US"] = new LineInfo { ID = "http", ProtocolType = "us-line", Line = new Dictionary<string, string> { ["http"] = "us21:80" } };
                var channel = new GroupChannel { ProxyInfo = new ProxyInfo { IDC = "US", Account = "a21", Pwd = "p", Token = "t" }, primaryCommand = new PrimaryCommand { HttpUrl = $"http://127.0.0.1:{site.Port}/" } };
                var model = NetChannelManager.Start(channel, "group-browser-21");
                Assert.Equal(("1", "http", "127.0.0.1"), (model.Status, model.Scheme, model.Ip));
                Assert.Equal(model.Port, NetChannelManager.GetStartUpUri("group-browser-21").Port);
                Assert.Equal("hello /through-group", Get(model.Port, $"http://127.0.0.1:{site.Port}/through-group"));
            }
            node.Stop();
            site.Stop();
        }

        // The line's main node can't be reached: no line is elected, LocProxy goes out directly (local acceleration).
        [Fact]
        public void UnreachableMainNodeFallsBackToLocalAcceleration()
        {
            var site = new StandIn.Forwarder("127.0.0.1", 0) { Api = (method, path, body) => "hello " + path };
            var channel = new GroupChannel { ProxyInfo = new ProxyInfo { IDC = "JP" }, primaryCommand = new PrimaryCommand { HttpUrl = $"http://127.0.0.1:{SshServer.FreePort()}/" } };
            var model = channel.Start();
            Assert.True(channel.primaryCommand.isLocalAccelerate);
            Assert.Equal(("1", model.Port), (model.Status, channel.GetStartUpUri().Port));
            Assert.Equal("hello /local", Get(model.Port, $"http://127.0.0.1:{site.Port}/local"));
            site.Stop();
        }

        // Forced VPN sets up no line: the start still returns LocProxy's endpoint, which goes out directly.
        [Fact]
        public void ForcedVpnWithNoLineReturnsTheLocalEndpoint()
        {
            var site = new StandIn.Forwarder("127.0.0.1", 0) { Api = (method, path, body) => "hello " + path };
            var channel = new GroupChannel { isForceVpn = true, ProxyInfo = new ProxyInfo { IDC = "VPN" }, primaryCommand = new PrimaryCommand { HttpUrl = $"http://127.0.0.1:{site.Port}/" } };
            var model = channel.Start();
            Assert.False(channel.primaryCommand.isLocalAccelerate);
            Assert.Equal(("1", model.Port), (model.Status, channel.GetStartUpUri().Port));
            Assert.Equal("hello /vpn", Get(model.Port, $"http://127.0.0.1:{site.Port}/vpn"));
            site.Stop();
        }

        // GET url through the HTTP proxy on 127.0.0.1:port (LocProxy follows its settings a moment later).
        private static string Get(int port, string url)
        {
            var browser = new WebClient { Proxy = new WebProxy("127.0.0.1", port) };
            for (int i = 0; ; i++)
            {
                try { return browser.DownloadString(url); } catch (WebException) when (i < 50) { Thread.Sleep(200); }
            }
        }
    }
}
