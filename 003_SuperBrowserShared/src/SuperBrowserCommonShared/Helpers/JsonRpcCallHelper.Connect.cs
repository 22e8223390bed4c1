using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace SuperBrowserCommonShared.Helpers
{
    public partial class JsonRpcCallHelper
    {
        /// <summary>
        /// 在后台连接 ip:port，连上后保存 socket；结果（成功为 null）交给 callback
        /// </summary>
        private void ConnectTarget(string ip, int port, Action<Exception> callback)
        {
            Task.Run(() =>
            {
                var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    s.Connect(ip, port);
                }
                catch (Exception exp)
                {
                    s.Close();
                    callback(exp);
                    return;
                }
                this.socket = s;
                callback(null);
            });
        }
    }
}
