using System;
using System.Collections.Concurrent;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The open WebSocket connections to browsers, by browser id; a connection sends through the
    /// send function it was registered with.
    /// </summary>
    public static class Tunnels
    {
        public static readonly ConcurrentDictionary<string, Connection> WebSocketConnection = new ConcurrentDictionary<string, Connection>();

        public class Connection
        {
            private readonly Action<string> send;

            public Connection(Action<string> send)
            {
                this.send = send;
            }

            public void Send(string message)
            {
                send(message);
            }
        }
    }
}
