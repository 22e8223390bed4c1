using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SuperBrowser.Model;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    public class ToolsTests
    {
        // A loopback server that reads one request and answers with reply.
        private static int Serve(byte[] reply)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    // A single read of up to 1024 bytes. The reply goes out whatever the request
                    // was.
                    client.GetStream().Read(new byte[1024], 0, 1024);
                    client.GetStream().Write(reply, 0, reply.Length);
                }
                listener.Stop();
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// A port bound and released at once, so a connect to it is refused.
        /// </summary>
        private static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void CheckProxy_PassesOnAProxyAndFailsOnAClosedPort()
        {
            var port = Serve(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
            // ret is 0 when the proxy answered as expected and 1 when nothing listens.
            Assert.Equal(0, (int)new Tools().CheckProxy("127.0.0.1", port.ToString(), "u", "p", "http")["ret"]);
            port = Serve(new byte[] { 5, 2, 1, 0 });
            Assert.Equal(0, (int)new Tools().CheckProxy("127.0.0.1", port.ToString(), "u", "p", "socks5")["ret"]);
            Assert.Equal(1, (int)new Tools().CheckProxy("127.0.0.1", ClosedPort().ToString(), "", "", "http")["ret"]);
        }

        [Fact]
        public void CheckRDP_NeedsAConnectionConfirm()
        {
            // ret is 0 on this canned reply and 1 when nothing listens on the port.
            var port = Serve(new byte[] { 3, 0, 0, 11, 6, 0xD0, 0, 0, 0, 0, 0 });
            Assert.Equal(0, (int)new Tools().CheckRDP("127.0.0.1", port.ToString(), "u", "p")["ret"]);
            Assert.Equal(1, (int)new Tools().CheckRDP("127.0.0.1", ClosedPort().ToString(), "u", "p")["ret"]);
        }

        [Fact]
        public void GetSystemInfo_ListsTheBusiestProcesses()
        {
            var info = new Tools().GetSystemInfo();
            Assert.True(info.ProcessorCount > 0 && info.PhysicalMemory > 0);
            // At least one listed process has a working set above zero.
            Assert.Contains(info.HighMemoryProcessInfos, p => p.WorkingSet > 0);
        }
    }
}
