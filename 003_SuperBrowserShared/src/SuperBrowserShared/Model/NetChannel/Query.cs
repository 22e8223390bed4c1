using System.Net;
using System.Net.Sockets;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// Line queries: a free local port for a line's proxy.
    /// </summary>
    public class Query
    {
        public static readonly string TAG = "Query";

        public int GetAvailablePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
