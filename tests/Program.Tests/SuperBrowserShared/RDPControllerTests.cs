using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SuperBrowserCommonShared.Native;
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
            // The RDP node: answers the connection request with an X.224 confirm, then ends the session.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var request = Task.Factory.StartNew(() =>
            {
                using (var c = listener.AcceptTcpClient())
                {
                    var s = c.GetStream();
                    var buf = new byte[4096];
                    var n = s.Read(buf, 0, buf.Length);
                    s.Write(new byte[] { 3, 0, 0, 11, 6, 0xD0, 0, 0, 0x12, 0x34, 0 }, 0, 11);
                    return Encoding.ASCII.GetString(buf, 0, n);
                }
            }, TaskCreationOptions.LongRunning);
            try
            {
                // Registered as the main start (Entrance) does; RemoteDesktopLauncher.exe lies beside the test assembly.
                CommonNativeIMP.Init(null, null, null, null, new RDPControllerFactory(), null, null, null);
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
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
