using System;
using System.Net.Sockets;
using System.Threading;

namespace SuperBrowserCommonShared.Helpers
{
    public partial class JsonRpcCallHelper
    {
        /// <summary>
        /// 在后台线程连接 ip:port，结果（成功为 null）交给 callback；
        /// Content 重试时可能有多次连接先后成功，只保留第一个连上的 socket
        /// </summary>
        private void ConnectTarget(string ip, int port, Action<Exception> callback)
        {
            var thread = new Thread(() =>
            {
                // Each attempt gets its own IPv4 socket, so parallel attempts never share one.
                var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    s.Connect(ip, port);
                }
                catch (Exception exp)
                {
                    s.Close();
                    try
                    {
                        callback(exp);
                    }
                    catch (Exception)
                    {
                        // callback 对非 Socket 异常会重新抛出；Content 最后会抛出它记下的异常
                    }
                    return;
                }
                // The socket is published only if none is set yet; a later success is closed, so
                // this.socket keeps the first connection.
                if (Interlocked.CompareExchange(ref this.socket, s, null) != null)
                {
                    s.Close();
                }
                // Reports success even when this socket lost the race and was closed.
                callback(null);
            });
            // A background thread, so a hanging Connect doesn't keep the process alive.
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
