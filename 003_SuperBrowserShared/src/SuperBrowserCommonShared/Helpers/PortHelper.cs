using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace SuperBrowserCommonShared.Helpers
{
    /// <summary>
    /// 按键分配本机可用端口：同一个键在端口仍空闲时拿到同一个端口
    /// </summary>
    public static class PortHelper
    {
        private static readonly Dictionary<string, int> sKeyPortMap = new Dictionary<string, int>();

        public static int GetUsablePort(string key, int startPort)
        {
            lock (sKeyPortMap)
            {
                // A key's remembered port is reused only while it can still be bound.
                if (sKeyPortMap.TryGetValue(key, out int port) && IsFree(port))
                {
                    return port;
                }
                for (port = startPort; port <= IPEndPoint.MaxPort; port++)
                {
                    // Ports remembered for other keys are skipped even when free, so two keys
                    // never share a port.
                    if (!sKeyPortMap.ContainsValue(port) && IsFree(port))
                    {
                        sKeyPortMap[key] = port;
                        return port;
                    }
                }
                // -1 when no port from startPort up to 65535 is free.
                return -1;
            }
        }

        private static bool IsFree(int port)
        {
            try
            {
                // Probes by binding on loopback only; a port that is free there may still be taken
                // on another address.
                var listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                listener.Stop();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
