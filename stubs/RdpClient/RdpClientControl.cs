// Stand-in for the RDP ActiveX client control (mstscax.dll, hosted through AxHost), which exists
// only on Windows. It keeps the members RemoteDesktopForm calls. Connect opens a TCP connection to
// Server:Port and sends the RDP connection request (TPKT + X.224, with the user name as routing
// cookie); the events follow what the remote end does: OnConnected when the socket is up,
// OnLoginComplete when an X.224 connection confirm comes back, OnDisconnected when either side
// closes or the connection fails. No graphics session and no credential exchange take place.
using System;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace RdpClient
{
    public class RdpClientControl : Control
    {
        /// <summary>Reason given by OnDisconnected when Disconnect was called here.</summary>
        public const int ReasonLocal = 1;
        /// <summary>Reason given by OnDisconnected when the remote end closed the connection.</summary>
        public const int ReasonRemote = 2;

        private TcpClient client;
        private bool closing;

        public string Server { get; set; }
        public int Port { get; set; } = 3389;
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>0 plays sound here, 1 on the remote computer, 2 not at all; kept only.</summary>
        public int AudioRedirectionMode { get; set; }

        public event EventHandler OnConnected;
        public event EventHandler OnLoginComplete;
        /// <summary>Carries ReasonLocal, ReasonRemote or the socket error code.</summary>
        public event EventHandler<int> OnDisconnected;

        public void Connect()
        {
            closing = false;
            client = new TcpClient();
            var c = client;
            c.BeginConnect(Server, Port, ar =>
            {
                try
                {
                    c.EndConnect(ar);
                }
                catch (Exception e)
                {
                    Closed(c, (e as SocketException)?.ErrorCode ?? -1);
                    return;
                }
                Raise(() => OnConnected?.Invoke(this, EventArgs.Empty));
                Session(c);
            }, null);
        }

        public void Disconnect()
        {
            closing = true;
            client?.Close();
        }

        private void Session(TcpClient c)
        {
            try
            {
                var s = c.GetStream();
                var cookie = Encoding.ASCII.GetBytes("Cookie: mstshash=" + UserName + "\r\n");
                var req = new byte[11 + cookie.Length];
                req[0] = 3;                                    // TPKT version
                req[2] = (byte)(req.Length >> 8);
                req[3] = (byte)req.Length;
                req[4] = (byte)(req.Length - 5);               // X.224 length indicator
                req[5] = 0xE0;                                 // connection request
                Array.Copy(cookie, 0, req, 11, cookie.Length);
                s.Write(req, 0, req.Length);
                var buf = new byte[4096];
                int n = s.Read(buf, 0, buf.Length);
                if (n >= 6 && buf[0] == 3 && (buf[5] & 0xF0) == 0xD0)
                {
                    Raise(() => OnLoginComplete?.Invoke(this, EventArgs.Empty));
                }
                while (n > 0)
                {
                    n = s.Read(buf, 0, buf.Length);
                }
                Closed(c, ReasonRemote);
            }
            catch (Exception)
            {
                Closed(c, ReasonRemote);
            }
        }

        private void Closed(TcpClient c, int reason)
        {
            c.Close();
            Raise(() => OnDisconnected?.Invoke(this, closing ? ReasonLocal : reason));
        }

        // Events reach the form on its UI thread, as the control's events do.
        private void Raise(Action a)
        {
            if (IsHandleCreated && !IsDisposed)
            {
                try
                {
                    BeginInvoke(a);
                }
                catch (InvalidOperationException)
                {
                }
            }
        }
    }
}
