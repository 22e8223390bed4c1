using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Program.Tests.RemoteDesktopLauncher
{
    /// <summary>
    /// A loopback RDP node for one session: answers the connection request with an X.224 connection
    /// confirm, then ends the session. The task gives the request's text.
    /// </summary>
    internal static class RdpNode
    {
        public static Task<string> ServeOnce(TcpListener listener)
        {
            return Task.Factory.StartNew(() =>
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
        }

        public static int Port(TcpListener listener) => ((IPEndPoint)listener.LocalEndpoint).Port;
    }
}
