using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NoticeShared;
using vps;
using Xunit;

namespace Program.Tests.RemoteDesktopLauncher
{
    public class LauncherTests
    {
        // Starts the launcher exe as the main program would: the info file's path and a pipe name;
        // returns the states reported on the pipe (read with NoticeShared's server) and the exit.
        static (string[] states, JObject last, bool exited) Run(RDPInfo info, int argCount = 2)
        {
            // CodeBase, not Location: the test runner shadow-copies assemblies away from their dependencies.
            var exe = new Uri(typeof(RemoteDesktopForm).Assembly.CodeBase).LocalPath;
            var file = Path.GetTempFileName();
            File.WriteAllText(file, JsonConvert.SerializeObject(info));
            var pipe = "rdp_" + Guid.NewGuid().ToString("N");
            var got = new BlockingCollection<string>();
            var server = new NamedPipeServer(pipe, got.Add);
            // Own threads, not the pool: a late listener would miss the launcher's first message.
            new Thread(server.StartPipeServer) { IsBackground = true }.Start();
            try
            {
                // With one argument, only the pipe name is passed and the info file is left out.
                var args = argCount == 2 ? $"\"{file}\" {pipe}" : pipe;
                // Under Mono, the exe must be started through "mono".
                var mono = Type.GetType("Mono.Runtime") != null;
                var p = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, mono ? $"\"{exe}\" {args}" : args) { UseShellExecute = false });
                // After 40 s the process is killed, so a hung launcher cannot stop the test run.
                var exited = p.WaitForExit(40000);
                if (!exited) p.Kill();
                var states = new System.Collections.Generic.List<string>();
                JObject last = null;
                // Waits 5 s for the first state when a launch is expected and 500 ms for each
                // later one; an empty message also ends the read.
                while (got.TryTake(out var m, states.Count == 0 && argCount == 2 ? 5000 : 500) && m != "")
                {
                    last = JObject.Parse(m);
                    states.Add((string)last["state"]);
                }
                return (states.ToArray(), last, exited);
            }
            finally
            {
                server.StopPipeServer();
                File.Delete(file);
            }
        }

        [Fact]
        public void Launcher_ConnectsThroughTheRelay_AndReportsTheSessionOnThePipe()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var request = RdpNode.ServeOnce(listener);
            try
            {
                var port = RdpNode.Port(listener);
                // The direct pair points at a port nothing listens on: only the relay pair connects.
                var r = Run(new RDPInfo { Id = "n1", Ip = "127.0.0.1", Port = 1, TransferIP = "127.0.0.1", TransferPort = port, UserName = "alice", Passwd = "pw", Name = "node" });

                Assert.True(r.exited);
                Assert.Equal(new[] { "connected", "loginComplete", "disconnected" }, r.states);
                Assert.Equal("n1", (string)r.last["id"]);
                // The node received the user name in the mstshash cookie of the RDP connection
                // request.
                Assert.Contains("mstshash=alice", request.Result);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void Launcher_RefusedNode_ReportsTheDisconnectAndCloses()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The port is bound and then released, so nothing listens on it and the connection is
            // refused.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var r = Run(new RDPInfo { Id = "n2", Ip = "127.0.0.1", Port = port, UserName = "bob", Name = "node" });

            Assert.True(r.exited);
            Assert.Equal(new[] { "disconnected" }, r.states);
            Assert.NotEqual(2, (int)r.last["reason"]);
        }

        [Fact]
        public void Launcher_WrongArgumentCount_ExitsWithoutWindow()
        {
            var r = Run(new RDPInfo { Ip = "127.0.0.1", Port = 1 }, argCount: 1);

            Assert.True(r.exited);
            // With the wrong argument count, nothing is reported on the pipe.
            Assert.Empty(r.states);
        }
    }
}
