/*
 * Serves the WebDriver IPC channel over HTTP on the loopback interface. Init must run first: it
 * stores the port taken from the first argument and the message callback, and Run then starts the
 * server. Each GET request's body is read in full, decoded as UTF-8 and passed to the callback as
 * one message, together with a client object wrapping that request's response. The callback
 * answers through the client's Send, which writes a newline-terminated UTF-8 body back to the same
 * request.
 */
using System;
using Newtonsoft.Json;
using WebSocketSharp;
using WebSocketSharp.Net;
using System.Text;
using System.Threading;
using WebSocketSharp.Server;

namespace SuperBrowserShared.Global
{
    class WebDriverHttpChannel : IWebDriverIPCChannel
    {
        private static readonly object TAG = Log.GetTAG();

        private int socketPort;
        private Action<IWebDriverIPCClient, string> handMsgCallback;

        public void Init(string[] args, Action<IWebDriverIPCClient, string> callback)
        {
            // Throws if args is empty or its first entry is not an integer, so Init fails before
            // Run can start a server.
            this.socketPort = int.Parse(args[0]);
            this.handMsgCallback = callback;
        }

        public void Run()
        {
            Receive(null);
        }

        private void Receive(object obj)
        {
            try
            {
                // Binding to Loopback means only processes on the same machine can reach this
                // port.
                HttpServer httpServer = new WebSocketSharp.Server.HttpServer(System.Net.IPAddress.Loopback, this.socketPort);
                httpServer.OnGet += OnGetRequest;
                httpServer.Start();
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
            public readonly object request;
            public readonly object response;

            /// <summary>
            /// Holds the UTF-8 byte count of the last reply sent, trailing newline included, and
            /// stays zero until Send runs.
            /// </summary>
            public long len = 0;
            public WebDriverIPCClient(HttpListenerRequest request, HttpListenerResponse response)
            {
                this.request = request;
                this.response = response;
            }

            public bool IsConnected()
            {
                return true;
            }

            public void Send(string data)
            {
                // Every reply ends with exactly one added newline unless it already ends with one;
                // for example "ok" becomes "ok\n", which is 3 bytes.
                data = data.EndsWith("\n") ? data : data + "\n";

                len = Encoding.UTF8.GetBytes(data).Length;

                HttpListenerResponse response = this.response as HttpListenerResponse;
                response.ContentLength64 = 0;
                response.ContentLength64 = Encoding.UTF8.GetBytes(data).Length;
                response.OutputStream.Write(Encoding.UTF8.GetBytes(data), 0, Encoding.UTF8.GetBytes(data).Length);
            }
        }

        private void HandMsg(WebDriverIPCClient client, string line)
        {
            this.handMsgCallback(client, line);
        }

        private void OnGetRequest(object sender, HttpRequestEventArgs e)
        {
            try
            {
                var request = e.Request;
                var response = e.Response;

                byte[] bytes;
                using (var stream = request.InputStream)
                {
                    using (var reader = new System.IO.BinaryReader(stream))
                    {
                        // Reads exactly as many bytes as the request declares as its content
                        // length, and the whole body becomes one message with no line splitting.
                        bytes = reader.ReadBytes((int)(request.ContentLength64));
                    }
                }

                string line = Encoding.UTF8.GetString(bytes, 0, bytes.Length);

                var client = new WebDriverIPCClient(request, response);

                HandMsg(client, line);
            }
            catch (Exception exc)
            {
                Log.e(TAG, exc.ToString());
            }
        }
    }
}
