using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using SuperBrowserCommonShared.Native;
using Program.Tests.RemoteDesktopLauncher;
using vps;
using WinSuperBrowserShared.RDP;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // CommonNativeIMP is static: run with the other tests that register in it.
    [Collection("SuperBrowserCommonShared serial")]
    public class RDPControllerTests
    {
        [Fact]
        public void Controller_StartsTheLauncher_AndSeesTheSessionStates()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var request = RdpNode.ServeOnce(listener);
            try
            {
                // Registered as the main start (Entrance) does; RemoteDesktopLauncher.exe lies beside the test assembly.
                CommonNativeIMP.Init(null, null, null, null, new RDPControllerFactory(), null, null, null);
                var port = RdpNode.Port(listener);
                var controller = CommonNativeIMP.RDPControllerFactory.CreateRDPController(
                    new RDPInfo { Id = "n1", Ip = "127.0.0.1", Port = port, UserName = "alice", Passwd = "pw", Name = "node" });
                var states = new BlockingCollection<string>();
                controller.StateChanged += (state, reason) => states.Add(state);

                Assert.True(controller.Start());

                var seen = new string[3];
                for (int i = 0; i < 3; i++)
                    Assert.True(states.TryTake(out seen[i], 40000), "state " + i + " not reported");
                Assert.Equal(new[] { "connected", "loginComplete", "disconnected" }, seen);
                Assert.Equal("disconnected", controller.State);
                Assert.Contains("mstshash=alice", request.Result);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
