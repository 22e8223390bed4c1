using System;
using System.Collections.Concurrent;
using System.IO;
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
            // ServeOnce takes one connection. Its Result holds what the launcher sent.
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

                // The three states must come in this order, each within 40 s, since the launcher
                // is slow to start.
                var seen = new string[3];
                for (int i = 0; i < 3; i++)
                    Assert.True(states.TryTake(out seen[i], 40000), "state " + i + " not reported");
                Assert.Equal(new[] { "connected", "loginComplete", "disconnected" }, seen);
                Assert.Equal("disconnected", controller.State);
                // The user name travels in the connection request's mstshash cookie.
                Assert.Contains("mstshash=alice", request.Result);
            }
            finally
            {
                // The listener stops in finally, also when a state never arrives.
                listener.Stop();
            }
        }

        // The session ends in one "disconnected", with the info file (it holds the password) gone, also
        // when the launcher goes without reporting it: closed through the controller while connected,
        // or dead at start (a relay port without a relay address).
        [Fact]
        public void Controller_TurnsALauncherGoneWithoutItsLastReport_IntoOneDisconnected()
        {
            // Accepts nothing: the launcher's connection stays up, with no login.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                CommonNativeIMP.Init(null, null, null, null, new RDPControllerFactory(), null, null, null);
                // A fresh random password means any temp file holding it comes from this run.
                var password = Guid.NewGuid().ToString("N");
                var live = CommonNativeIMP.RDPControllerFactory.CreateRDPController(
                    new RDPInfo { Id = "n1", Ip = "127.0.0.1", Port = RdpNode.Port(listener), UserName = "alice", Passwd = password, Name = "node" });
                var dead = CommonNativeIMP.RDPControllerFactory.CreateRDPController(
                    new RDPInfo { Id = "n2", Ip = "127.0.0.1", Port = 1, TransferPort = 1, UserName = "bob", Passwd = password, Name = "node" });
                var liveStates = new BlockingCollection<string>();
                var deadStates = new BlockingCollection<string>();
                live.StateChanged += (state, reason) => liveStates.Add(state);
                dead.StateChanged += (state, reason) => deadStates.Add(state);

                // Start succeeds for both. The dead one's failure shows only as a state.
                Assert.True(live.Start() && dead.Start());
                Assert.True(liveStates.TryTake(out var first, 40000));
                Assert.Equal("connected", first);
                // Closed while connected, before any login, so the launcher has no "disconnected"
                // of its own to report.
                live.Close();

                foreach (var (controller, states) in new[] { (live, liveStates), (dead, deadStates) })
                {
                    Assert.True(states.TryTake(out var state, 40000));
                    Assert.Equal("disconnected", state);
                    // No second state within 1 s: each session ends in exactly one "disconnected".
                    Assert.False(states.TryTake(out _, 1000));
                    Assert.Equal("disconnected", controller.State);
                }
                // No tmp*.tmp file in the temp folder may still hold the password. Files that
                // can't be read (IOException) are skipped.
                Assert.DoesNotContain(Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp"), f =>
                {
                    try { return File.ReadAllText(f).Contains(password); } catch (IOException) { return false; }
                });
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
