/*
 * Manages one WebSocket push connection: connect opens it on a background task, sends each auth
 * entry once it is open, and passes errors, the open event, closes and text messages to the
 * listener given by the constructor or SetLisener. OnUnLogin closes the current socket.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using WebSocketSharp;

namespace SuperBrowserShared.Model.Push
{
    public class PushHelper
    {
        private IPushLisener lisener;

        public void SetLisener(IPushLisener lisener)
        {
            this.lisener = lisener;
        }

        //绑定
        private WebSocket socketClient;


        private static object push_object;

        public PushHelper() { }

        public PushHelper(IPushLisener lisener)
        {
            this.lisener = lisener;
        }

        /// <summary>
        /// 退出登录：关闭本连接
        /// </summary>
        public void OnUnLogin()
        {
            socketClient?.Close();
        }
        static PushHelper(){
            push_object = new object();
        }

        /// <summary>
        /// Returns at once; the socket is built and connected inside a task.
        /// </summary>
        public void connect(string serverAddr, Dictionary<string, string> authInfo)
        {
            Task.Factory.StartNew(() =>
            {
                if (this.socketClient != null && this.socketClient.ReadyState == WebSocketState.Open)
                {
                    this.socketClient.Close();
                }
                this.socketClient = new WebSocket(serverAddr);
                // Handlers use this local, so they stay tied to this socket if a later connect
                // replaces the field.
                var socket = this.socketClient;
                socket.OnError += (sender, e) => {
                    lisener.OnError(e.Exception.Message);
                };

                socket.OnOpen += (sender, e) => {
                    // Each entry goes as its own text message, e.g. {"token":"abc"} sends
                    // "token:abc", before the listener hears of the connection.
                    foreach (var entry in authInfo)
                    {
                        socket.Send(entry.Key + ":" + entry.Value);
                    }
                    lisener.OnContented();
                };

                socket.OnClose += (sender, e) => {
                    // A close is reported as an error, with the server's reason and code.
                    lisener.OnError("服务器关闭链接 Reason:" + e.Reason + " code:" + e.Code);
                };

                socket.OnMessage += (sender, e) => {
                    lisener.OnMessage(e.Data);
                };
                socket.Connect();
            });

        }
    }
}
