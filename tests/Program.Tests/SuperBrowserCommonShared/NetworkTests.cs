/*
 * Tests the network helpers. They cover tracing a route for its first public hop, checking whether
 * an address is public, picking free ports and handing out a debugging port per browser tag. They
 * also cover a JSON-RPC client talking to a peer on loopback. Most checks are plain static calls.
 * The JSON-RPC test runs its own listener on a background task, so one request and its reply cross
 * a real socket between the client and the peer.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using Xunit;

namespace Program.Tests.SuperBrowserCommonShared
{
    public class NetworkTests
    {
        [Fact]
        public void TraceOfLoopbackFindsNoPublicHop()
        {
            // Loopback traffic never leaves the machine, so the trace is expected to find no
            // public address and return null.
            Assert.Null(NetworkHelpers.TracertPublicIp("127.0.0.1"));
            // a host that never answers (a documentation address): the trace ends at the largest TTL
            var unanswered = Task.Run(() => NetworkHelpers.TracertPublicIp("198.51.100.1", 254));
            Assert.True(unanswered.Wait(60000));
            Assert.Null(unanswered.Result);

            Assert.True(NetworkHelpers.CheckPublicIp("8.8.4.4"));
            // The result depends on the second argument as well as the address: the same private
            // address is rejected with 1000 and accepted with 2.
            Assert.False(NetworkHelpers.CheckPublicIp("192.168.1.1", 1000));
            Assert.True(NetworkHelpers.CheckPublicIp("192.168.1.1", 2));
        }

        [Fact]
        public void UsablePortIsFreeAndSeenInUseOnceListening()
        {
            // Binding a listener to the returned port right away shows it was free, since Start
            // throws on a port already in use; the finally block unbinds it even when an assert
            // fails.
            int port = NetworkHelpers.GetUsablePort("i3-port", 23000);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            try
            {
                Assert.True(port >= 23000);
                Assert.True(NetworkHelpers.CheckPortUse(port));
            }
            finally
            {
                listener.Stop();
            }

            // without a key, a list's ports come from the given creator
            int next = 41000;
            // next++ yields its value before incrementing, so the creator gives 41000 and then
            // 41001, and maxPort 2 asks for exactly two of them.
            Assert.Equal(new[] { 41000, 41001 }, NetworkHelpers.GetUsablePortList(portCreater: () => next++, maxPort: 2));
        }

        [Fact]
        public void DebuggingPortIsHandedOutPerBrowser()
        {
            int port = DebuggingPortManager.CreatePort("i3-browser");

            // The port is expected to fall between 8000 and 50000, and asking again with the same
            // tag returns the same number rather than a new one.
            Assert.InRange(port, 8000, 50000);
            Assert.Equal(port, DebuggingPortManager.GetUsablePort("i3-browser"));
            DebuggingPortManager.DisposePort("i3-browser");
        }

        [Fact]
        public void JsonRpcCallIsAnsweredByTheLoopbackPeer()
        {
            // Port 0 lets the system choose a free port; the chosen number is only known from
            // LocalEndpoint after Start, and the client must connect to it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var peer = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var buffer = new byte[4096];
                    // The peer takes one Read as the whole request, which holds for a small JSON
                    // message on loopback.
                    int n = stream.Read(buffer, 0, buffer.Length);
                    var request = JObject.Parse(Encoding.UTF8.GetString(buffer, 0, n));
                    // The reply echoes the request's id and joins method and params.parameter, so
                    // Call("echo", "abc") can only come back as "echo:abc" if the client sent both
                    // under those names.
                    var reply = new JObject
                    {
                        ["jsonrpc"] = "2.0",
                        ["id"] = request["id"],
                        ["result"] = (string)request["method"] + ":" + (string)request["params"]["parameter"],
                    };
                    byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString());
                    // the reply comes in two pieces: it is read until it is whole
                    stream.Write(bytes, 0, 20);
                    // The 300 ms pause makes the two writes arrive apart, so a client that parsed
                    // the first 20 bytes alone would meet broken JSON.
                    Thread.Sleep(300);
                    stream.Write(bytes, 20, bytes.Length - 20);
                    // This Read blocks until the client sends more or closes, which keeps the
                    // connection open until the client has the whole reply.
                    stream.Read(buffer, 0, buffer.Length);
                }
            });

            using (var rpc = new JsonRpcCallHelper("127.0.0.1", port))
            {
                // Constructing the helper does not connect; Content() has to run before Call.
                Assert.False(rpc.IsConnected);
                rpc.Content();
                JObject answer = rpc.Call("echo", "abc");

                Assert.Equal("2.0", (string)answer["jsonrpc"]);
                // The first call on a new helper is expected to carry id 1.
                Assert.Equal(1, (int)answer["id"]);
                Assert.Equal("echo:abc", (string)answer["result"]);
            }
            // The peer gets five seconds to finish after the client is disposed, and the listener
            // is stopped last.
            peer.Wait(5000);
            listener.Stop();
        }
    }
}
