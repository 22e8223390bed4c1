using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Program.Tests.NoticeShared
{
    public class UtilityTests
    {
        [Fact]
        public void SingleDownload_SavesTheFileInTheGivenFolder()
        {
            // Port 0 lets the OS pick a free port. The port is released so HttpListener can bind
            // it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            // HttpListener prefixes must end in '/'.
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                // Serves exactly one request. The body echoes the path, so the test can tell which
                // URL was fetched.
                Task.Run(() =>
                {
                    var ctx = listener.GetContext();
                    var body = Encoding.UTF8.GetBytes("payload " + ctx.Request.Url.AbsolutePath);
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                });

                var name = global::NoticeShared.Utility.SingleDownload($"http://127.0.0.1:{port}/files/ad.png", dir);

                // The saved file takes the last segment of the URL as its name.
                Assert.Equal("ad.png", name);
                Assert.Equal("payload /files/ad.png", File.ReadAllText(Path.Combine(dir, name)));
            }
            finally
            {
                listener.Close();
                Directory.Delete(dir, true);
            }
        }
    }
}
