/*
 * Serves the WebDriver IPC channel over a raw TCP socket bound to loopback, framing messages as
 * newline-terminated UTF-8 lines. Init stores the port and callback and must come before Run. Run
 * starts a background thread that accepts connections in an endless loop and gives each accepted
 * socket its own background thread. That thread reads chunks and buffers the decoded text until a
 * newline arrives. It then passes each complete line to the callback, with a client object that
 * writes replies back on the same socket.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SuperBrowserShared.Global
{
    class WebDriverSocketChannel : IWebDriverIPCChannel
    {
        private static readonly object TAG = Log.GetTAG();

        /// <summary>
        /// Overwritten on every accepted connection, so it refers only to the thread of the newest
        /// client.
        /// </summary>
        private Thread acceptSocketThread = null;
        private int socketPort = -1;
        private Action<IWebDriverIPCClient, string> handMsgCallback;

        public void Init(string[] args, Action<IWebDriverIPCClient, string> callback)
        {
            this.socketPort = int.Parse(args[0]);
            this.handMsgCallback = callback;
        }

        public void Run()
        {
            var thread = new Thread(StartListen);
            thread.IsBackground = true;

            thread.Name = "Receive";
            thread.Start(null);
        }

        private void StartListen(object obj)
        {
            try
            {
                var socketserver = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socketserver.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, this.socketPort.ToString().ToInt()));
                // Allows up to 1000 pending connections to queue before Accept takes them.
                socketserver.Listen(1000);

                while (true)
                {
                    var client = socketserver.Accept();

                    acceptSocketThread = new Thread(Receive);
                    acceptSocketThread.IsBackground = true;
                    
                    acceptSocketThread.Name = "Receive";
                    acceptSocketThread.Start(client);
                }
            }
            catch (ThreadAbortException e)
            {
                // ignored
            }
            catch (Exception e)
            {
                Log.e(TAG, e.ToString());
            }
        }

        private class WebDriverIPCClient : IWebDriverIPCClient
        {
            public readonly object socketClient;

            public WebDriverIPCClient(Socket client)
            {
                this.socketClient = client;
            }

            public bool IsConnected()
            {
                return true;
            }

            public void Send(string data)
            {
                // Each reply gets a trailing newline so the peer can split replies the same way
                // this class splits requests.
                data = data.EndsWith("\n") ? data : data + "\n";

                var client = this.socketClient as Socket;
                if (client == null) return;

                client.Send(Encoding.UTF8.GetBytes(data));
            }
        }
        
        private void Receive(object obj)
        {
            var socket = obj as Socket;

            var client = new WebDriverIPCClient(socket);

            try
            {
                // 创建接收数据的存储内存
                byte[] datas = new byte[1024];
                var sb = new StringBuilder();
                // The decoder keeps the start of a character that a read splits until the rest
                // arrives; UTF-8 never gives more characters than bytes.
                var decoder = Encoding.UTF8.GetDecoder();
                char[] chars = new char[datas.Length];

                while (true)
                {
                    // 判断socket是否连接
                    if (socket == null) break;

                    while (true)
                    {
                        // 收到数据的长度
                        int RD = socket.Receive(datas);
                        // A zero-byte read means the peer closed the connection, which ends this
                        // client's thread.
                        if (RD == 0) return;

                        // 收到的数据先转为字符串形式
                        string str = new string(chars, 0, decoder.GetChars(datas, 0, RD, chars, 0));
                        sb.Append(str);

                        bool isEnd = false;

                        // Drains every complete line from the buffer; any text after the last
                        // newline stays in sb until a later read completes it.
                        var line = ReceiveLLine(sb, out isEnd);
                        while (line != null)
                        {
                            HandMsg(client, line);

                            if (isEnd) break;

                            line = ReceiveLLine(sb, out isEnd);
                        }

                        // Leaving the inner loop only restarts reading through the outer loop; a
                        // zero-byte read, a null socket or an exception ends the thread.
                        if (isEnd) break;
                    }
                }
            }
            catch (ThreadAbortException e)
            {
                // ignored
            }
            catch (Exception e)
            {
                Log.e(TAG, e.ToString());
            }
        }

        private void HandMsg(WebDriverSocketChannel.WebDriverIPCClient client, string line)
        {
            this.handMsgCallback(client, line);
        }

        /// <summary>
        /// Removes and returns the text before the first newline, without the newline, or returns
        /// null when the buffer holds no complete line; isEnd reports that no further complete line
        /// remains. For "a\nb\nc" the first call returns "a" with isEnd false, the second returns
        /// "b" with isEnd true, and "c" stays buffered.
        /// </summary>
        private static string ReceiveLLine(object obj, out bool isEnd)
        {
            var sb = obj as StringBuilder;
            isEnd = false;

            if (sb.Length <= 0) return null;

            int index = sb.IndexOf('\n');
            if (index == -1) return null;

            var str = sb.ToString(0, index);
            sb.Remove(0, Math.Min(sb.Length, index + 1));

            if (sb.IndexOf('\n') == -1)
                isEnd = true;

            return str;
        }
    }
}
