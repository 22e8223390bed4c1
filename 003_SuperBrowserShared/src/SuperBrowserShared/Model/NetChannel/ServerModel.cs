using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SuperBrowserShared.Model.NetChannel.Channel;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// A relay's local server: listens on ip:port and carries each connection to the channel's
    /// target (TargetIp:TargetPort) through the upstream proxy (HTTP CONNECT or SOCKS5), or
    /// directly without one. The browser then speaks to the target proxy through the chain.
    /// </summary>
    public class ServerModel
    {
        public Socket AcceptSocket;
        public Socket ClientSocket;
        public bool IsStop;
        public NetChannelBase Owner;
        public string Ip;
        public int Port;

        private string type;
        private string upstreamIp;
        private int upstreamPort;

        /// <summary>
        /// False when the local address can't be bound or the upstream can't be reached.
        /// </summary>
        public bool Start(string id, string ip, string port, string type, bool isLocal, string upstreamIp = null, string upstreamPort = null,
            string upstreamUserName = null, string upstreamPassword = null, bool isTsgn = false, bool isSelfVps = false)
        {
            this.type = type;
            this.upstreamIp = upstreamIp;
            // A null port gives 0. A non-numeric one makes int.Parse throw FormatException, which
            // the SocketException catch below does not take.
            this.upstreamPort = upstreamPort == null ? 0 : int.Parse(upstreamPort);
            try
            {
                if (upstreamIp != null)
                {
                    // This probe only checks that the upstream accepts a TCP connection, and
                    // closes it at once. If the upstream can't be reached, the SocketException
                    // makes Start return false before anything is bound.
                    using (new TcpClient(upstreamIp, this.upstreamPort)) { }
                }
                Ip = ip;
                Port = int.Parse(port);
                // The listener is IPv4 only. ip must be an address literal, because
                // IPAddress.Parse does not resolve host names.
                AcceptSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                AcceptSocket.Bind(new IPEndPoint(IPAddress.Parse(ip), Port));
                AcceptSocket.Listen(100);
            }
            catch (SocketException)
            {
                // Closing here frees a socket that was made but failed to bind or listen, so it
                // holds no port.
                AcceptSocket?.Close();
                AcceptSocket = null;
                return false;
            }
            // The accept thread keeps its own reference, so it still uses this listener even if
            // AcceptSocket is later reassigned.
            var listener = AcceptSocket;
            new Thread(() =>
            {
                // IsStop is checked only between connections. A blocked Accept ends when the
                // listener is closed; it then throws and the loop returns.
                while (!IsStop)
                {
                    try
                    {
                        var client = listener.Accept();
                        // ClientSocket holds only the most recent connection.
                        ClientSocket = client;
                        // client is declared inside the loop, so each relay thread captures its
                        // own socket.
                        new Thread(() => Relay(client)) { IsBackground = true }.Start();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }) { IsBackground = true }.Start();
            return true;
        }

        private void Relay(Socket client)
        {
            try
            {
                // The stream owns the socket, so disposing it closes the client connection too.
                using (var local = new NetworkStream(client, true))
                using (var remote = new TcpClient(upstreamIp ?? Owner.TargetIp, upstreamIp == null ? Owner.TargetPort : upstreamPort))
                {
                    var s = remote.GetStream();
                    if (upstreamIp != null)
                    {
                        // The tunnel must be open before any client bytes are copied, or they
                        // would reach the proxy as a malformed request.
                        Connect(s, Owner.TargetIp, Owner.TargetPort);
                    }
                    // Client-to-target copying runs on its own thread; target-to-client copying
                    // runs on this one. When the target closes, both streams are disposed, which
                    // ends the other copy with an exception that is ignored.
                    var up = new Thread(() => { try { local.CopyTo(s); } catch (Exception) { } }) { IsBackground = true };
                    up.Start();
                    s.CopyTo(local);
                }
            }
            catch (Exception)
            {
            }
        }

        // Opens host:port through the upstream proxy.
        private void Connect(Stream s, string host, int port)
        {
            if (type == ProxyType.Socks5)
            {
                // This is the SOCKS5 greeting: version 5, one method, method 0 (no
                // authentication).
                s.Write(new byte[] { 5, 1, 0 }, 0, 3);
                Read(s, 2);
                var name = Encoding.ASCII.GetBytes(host);
                // The request uses address type 3, a domain name. Its length goes in one byte, so
                // host must be at most 255 ASCII bytes.
                var request = new byte[] { 5, 1, 0, 3, (byte)name.Length };
                s.Write(request, 0, request.Length);
                s.Write(name, 0, name.Length);
                // The port is sent big-endian: 8080 goes out as 0x1F, 0x90.
                s.Write(new[] { (byte)(port >> 8), (byte)port }, 0, 2);
                // Ten bytes is the size of a reply whose bound address is IPv4. Byte 1 is the
                // reply code, and 0 means success.
                if (Read(s, 10)[1] != 0) throw new IOException("socks5 connect refused");
                return;
            }
            var connect = Encoding.ASCII.GetBytes($"CONNECT {host}:{port} HTTP/1.1\r\nHost: {host}:{port}\r\n\r\n");
            s.Write(connect, 0, connect.Length);
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)Read(s, 1)[0]);
            // A status line "HTTP/1.1 200 Connection established" splits to "200". Any 2xx status
            // is accepted; anything else throws with the header as the message.
            if (!head.ToString().Split(' ')[1].StartsWith("2")) throw new IOException(head.ToString());
        }

        private static byte[] Read(Stream s, int n)
        {
            var b = new byte[n];
            // Stream.Read may return fewer bytes than asked, so the loop keeps reading. A return
            // of 0 means the peer closed the connection.
            for (int r = 0, k; r < n; r += k) if ((k = s.Read(b, r, n - r)) <= 0) throw new EndOfStreamException();
            return b;
        }
    }
}
