/*
 * Each test starts a proxy channel under its own browser id through NetChannelManager, checks what
 * the manager then reports for that id, and where a channel opens a SOCKS5 endpoint, sends a real
 * HTTP request through it to the fixture's loopback web server. The SshServer fixture is created
 * once and shared by every test in the class. Tests that start a channel stop the manager entry
 * and then the channel in a finally block, so a failed assertion leaves no listener or SSH session
 * running into the next test.
 */
using SuperBrowserShared.Model.NetChannel;
using SuperBrowserShared.Model.NetChannel.Channel;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // The proxy channels run against a real OpenSSH server on loopback (SshServer).
    public class NetChannelTests : IClassFixture<SshServer>
    {
        private readonly SshServer ssh;

        /// <summary>
        /// xUnit passes the same SshServer instance to every test of this class.
        /// </summary>
        public NetChannelTests(SshServer ssh)
        {
            this.ssh = ssh;
        }

        /// <summary>
        /// Points at the fixture's sshd on loopback, with the port as a string; the password is a
        /// parameter so the failure test can pass a wrong one.
        /// </summary>
        private ProxyInfo SshProxy(string password)
        {
            return new ProxyInfo { Ip = "127.0.0.1", SshPort = ssh.Port.ToString(), SshUsername = SshServer.User, SshPassword = password };
        }

        [Fact]
        public void SshChannelOpensASocksEndpointThatReachesTheWebServer()
        {
            // The local listen port comes from FreePort so it does not clash with the sshd or web
            // ports; the credentials "u"/"p" are expected back in the startup URI's username.
            var config = new LocalGatewayConfig { ForwardListenPort = SshServer.FreePort(), LocalProxyInfo = new LocalProxyInfo { Username = "u", Password = "p" } };
            var channel = new SshChannel(SshProxy(SshServer.Password), config);
            // Start returns a model whose IsError and ErrorMsg report whether the channel came up,
            // so the first assertion shows the error text on failure.
            var netModel = NetChannelManager.Start(channel, "ssh-browser-21");
            try
            {
                Assert.False(netModel.IsError, netModel.ErrorMsg);
                var uri = NetChannelManager.GetStartUpUri("ssh-browser-21");
                Assert.Equal(("socks5", config.ForwardListenPort, "u"), (uri.Scheme, uri.Port, uri.Username));
                // The web server answers "hello <path>", so a response ending in the same path
                // proves the request travelled through the channel's SOCKS endpoint and the SSH
                // tunnel.
                Assert.EndsWith("hello /through-ssh", ssh.GetThroughSocks(uri.Ip, uri.Port, "/through-ssh"));
            }
            finally
            {
                NetChannelManager.Stop("ssh-browser-21");
                channel.Stop();
            }
        }

        // The public-IP trace over SSH gives the first public hop (its ping time has a fraction) and closes its
        // session when it ends.
        [Fact]
        public void SshTraceClosesItsSession()
        {
            // Counts client-side connections to the sshd, meaning established connections whose
            // remote port is the sshd port, as a measure of open SSH sessions.
            System.Func<int> sessions = () => System.Linq.Enumerable.Count(System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(),
                c => c.RemoteEndPoint.Port == ssh.Port && c.State == System.Net.NetworkInformation.TcpState.Established);
            int before = sessions();
            Assert.Equal("203.0.113.7", global::SuperBrowserCommonShared.Helpers.NetworkHelpers.SSHTracertPublicIp("127.0.0.1", ssh.Port, SshServer.User, SshServer.Password));
            // Polls for up to 50 × 100 ms = 5 s for the count to fall back, since the closed
            // connection can leave the established state a little later.
            for (int i = 0; i < 50 && sessions() > before; i++) System.Threading.Thread.Sleep(100);
            Assert.Equal(before, sessions());
        }

        [Fact]
        public void RelayChainOpensALocalEndpointThroughItsUpstreamToTheSshChannel()
        {
            var config = new LocalGatewayConfig { ForwardListenPort = SshServer.FreePort() };
            var sshChannel = new SshChannel(SshProxy(SshServer.Password), config);
            var sshModel = NetChannelManager.Start(sshChannel, "relay-ssh-21");
            // Port 0 lets the system pick a free port, which is read back through upstream.Port.
            var upstream = new StandIn.Forwarder("127.0.0.1", 0);
            // Registers the forwarder in the static resource list the relay picks its upstream
            // from; the list is cleared in finally so later tests start with it empty.
            ProxyServerResourceCollection.mIpResources.Add(new ProxyModel { IP = "127.0.0.1", Port = upstream.Port.ToString() });
            var relay = new NetworkRelayChanenl { BrowserId = "relay-browser-21" };
            try
            {
                // Start returns null when it succeeds; it gets the SSH channel's SOCKS endpoint,
                // the option string "isselfvps=true" and a password.
                Assert.Null(relay.Start("socks5", sshModel.Ip, sshModel.Port, "isselfvps=true", "p"));
                var local = Assert.Single(relay.GetStartUpProxyUrl());
                Assert.Equal("127.0.0.1", local.Ip);
                Assert.EndsWith("hello /through-relay", ssh.GetThroughSocks(local.Ip, local.Port, "/through-relay"));
                // For this browser id the relay reports line type 1.
                Assert.Equal(1, NetworkRelayChanenl.GetLineType("relay-browser-21"));
            }
            finally
            {
                // Teardown runs in reverse order of setup: relay, manager entry, SSH channel,
                // forwarder, then the resource list.
                relay.Stop();
                NetChannelManager.Stop("relay-ssh-21");
                sshChannel.Stop();
                upstream.Stop();
                ProxyServerResourceCollection.mIpResources.Clear();
            }
        }

        [Fact]
        public void FactoryPicksTheSuperProxyTunnelByTypeAndTheManagerGivesItsTargetList()
        {
            // The channel built for proxy type "sp" reports this spare proxy as its own endpoint,
            // and the proxy from the JSON as its target list, which the asserts below check.
            Configure.Current.SpareProxies.Add(new SpareProxyInfo { Ip = "127.0.0.1", Port = "3128", Username = "relay", Password = "r" });
            // The JSON uses the snake_case keys ProxyInfo reads, with the port as a number.
            var proxy = Newtonsoft.Json.JsonConvert.DeserializeObject<ProxyInfo>("{\"proxy_type\":\"sp\",\"ip\":\"10.0.0.9\",\"port\":8080,\"username\":\"t\",\"password\":\"tp\"}");
            var channel = NetChannelFactory.Create(proxy, "sp-browser-21", false, null, null, false);
            var netModel = NetChannelManager.Start(channel, "sp-browser-21");
            Assert.Equal(("127.0.0.1", 3128, "relay"), (netModel.Ip, netModel.Port, netModel.Username));
            var target = Assert.Single(NetChannelManager.GetStartUpProxyUrl("sp-browser-21"));
            Assert.Equal(("10.0.0.9", 8080, "t", "tp"), (target.Ip, target.Port, target.Username, target.Password));
            // The lookup by browser id and channel type returning the same instance shows the
            // factory built an HttpTunnelChannel.
            Assert.Same(channel, NetChannelManager.FindNetChannel("sp-browser-21", typeof(HttpTunnelChannel)));
        }

        [Fact]
        public void SshChannelWithAWrongPasswordFailsWithItsError()
        {
            var config = new LocalGatewayConfig { ForwardListenPort = SshServer.FreePort() };
            var channel = new SshChannel(SshProxy("wrong"), config);
            // With a wrong password, Start still returns a model; the failure shows only in
            // IsError and ErrorMsg.
            var netModel = NetChannelManager.Start(channel, "ssh-wrong-21");
            channel.Stop();
            Assert.True(netModel.IsError);
            // The message is expected to carry the server's "denied" refusal, and no startup URI
            // is recorded for the failed id.
            Assert.Contains("denied", netModel.ErrorMsg);
            Assert.Null(NetChannelManager.GetStartUpUri("ssh-wrong-21"));
        }
    }
}
