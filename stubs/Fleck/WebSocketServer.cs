// Stand-in for the Fleck WebSocket server (not served): only the members 003's IPC calls, handing on to
// WebSocketSharp-netstandard's server. A location with port 0 gets a free loopback port, read back from Port.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Fleck
{
    public interface IWebSocketConnectionInfo
    {
        int ClientPort { get; }
    }

    public interface IWebSocketConnection
    {
        Action OnOpen { get; set; }
        Action OnClose { get; set; }
        Action<string> OnMessage { get; set; }
        IWebSocketConnectionInfo ConnectionInfo { get; }
        Task Send(string message);
        void Close();
    }

    public class WebSocketServer : IDisposable
    {
        private readonly WebSocketSharp.Server.WebSocketServer server;

        public int Port { get; }

        public WebSocketServer(string location)
        {
            var uri = new Uri(location);
            Port = uri.Port;
            if (Port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            server = new WebSocketSharp.Server.WebSocketServer(IPAddress.Parse(uri.Host), Port);
        }

        public void Start(Action<IWebSocketConnection> config)
        {
            server.AddWebSocketService<Behavior>("/", b => b.Config = config);
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }

        private class Behavior : WebSocketBehavior, IWebSocketConnection, IWebSocketConnectionInfo
        {
            internal Action<IWebSocketConnection> Config;

            Action IWebSocketConnection.OnOpen { get; set; }
            Action IWebSocketConnection.OnClose { get; set; }
            Action<string> IWebSocketConnection.OnMessage { get; set; }
            IWebSocketConnectionInfo IWebSocketConnection.ConnectionInfo => this;
            int IWebSocketConnectionInfo.ClientPort => Context.UserEndPoint.Port;

            protected override void OnOpen()
            {
                IWebSocketConnection connection = this;
                Config(connection);
                connection.OnOpen?.Invoke();
            }

            protected override void OnClose(CloseEventArgs e) => ((IWebSocketConnection)this).OnClose?.Invoke();

            protected override void OnMessage(MessageEventArgs e) => ((IWebSocketConnection)this).OnMessage?.Invoke(e.Data);

            // Sent in order on the caller's thread; a failure comes back in the task, as Fleck does.
            Task IWebSocketConnection.Send(string message)
            {
                try
                {
                    Send(message);
                    return Task.FromResult(0);
                }
                catch (Exception e)
                {
                    return Task.FromException(e);
                }
            }

            void IWebSocketConnection.Close() => Context.WebSocket.Close();
        }
    }
}
