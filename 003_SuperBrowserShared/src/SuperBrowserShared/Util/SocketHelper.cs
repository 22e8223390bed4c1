using System.Net.Sockets;

namespace SuperBrowserShared.Util
{
    public static class SocketHelper
    {
        /// <summary>
        /// 1 when a loopback TCP port from startPort to endPort (both included) accepts a connection, else 0.
        /// </summary>
        public static int CheckTCPPort(int startPort, int endPort)
        {
            for (int port = startPort; port <= endPort; port++)
            {
                try
                {
                    using (var client = new TcpClient())
                        if (client.ConnectAsync("127.0.0.1", port).Wait(500) && client.Connected)
                            return 1;
                }
                catch (System.Exception)
                {
                    // refused: nothing listens there
                }
            }
            return 0;
        }
    }
}
