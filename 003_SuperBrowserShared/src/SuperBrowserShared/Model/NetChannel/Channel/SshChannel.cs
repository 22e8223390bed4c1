/*
 * Opens a password-authenticated SSH session to the proxy host and runs a dynamic (SOCKS) port
 * forward on this machine's IPv4 address. The forward is then reported to callers as a local
 * SOCKS5 proxy. Connect builds the client first and the forward second, because the forward is
 * registered on that client. The two error events tear down different amounts: a client error
 * disposes both, while a forward error disposes only the forward. IsAlive needs the isStart flag
 * and both parts still running.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;

namespace SuperBrowserShared.Model.NetChannel.Channel {
    public class SshChannel : NetChannelBase {
        public static readonly string TAG = "SSHChanel";

        private ForwardedPortDynamic forwardedPortDynamic;
        private SshClient sshClient;
        private string mIp;
        private int mPort;
        private string mSshIp;
        private int mSshPort;
        private string mSshUsername;
        private string mSshPassword;
        private ProxyInfo mProxyInfo;
        private bool isStart;
        private UriInfo startUri;
        private string mForwardedUserName;
        private string mForwardedPassword;
        private int mForwardedPort;
        private LocalGatewayConfig mlocalGatewayConfig;


        /// <summary>
        /// The SSH server is the proxy's ip and ssh_port/ssh_username/ssh_password; the SOCKS
        /// listener is the machine's local IPv4 address and the gateway config's forwarded port.
        /// </summary>
        public SshChannel(ProxyInfo proxyInfo, LocalGatewayConfig localGatewayConfig) {
            this.mSshIp = proxyInfo.Ip;
            // int.Parse throws if SshPort is not a decimal number, so construction fails for such
            // a proxy.
            this.mSshPort = int.Parse(proxyInfo.SshPort);
            this.mSshUsername = proxyInfo.SshUsername;
            this.mSshPassword = proxyInfo.SshPassword;
            this.mlocalGatewayConfig = localGatewayConfig;
            // The listener address and port are fixed here, once, and are reused by every later
            // Connect.
            this.mIp = IPTools.GetLocalIPV4Address();
            this.mPort = localGatewayConfig.GetForwardedPort();
        }

        public string ForwardedUserName {
            get { return mForwardedUserName; }
            set { mForwardedUserName = value; }
        }

        public string ForwardedPassword {
            get { return this.mForwardedPassword; }
            set { this.mForwardedPassword = value; }
        }

        public int ForwardedPort {
            get { return this.mForwardedPort; }
            set { this.mForwardedPort = value; }
        }

        /// <summary>
        /// isStart becomes true only when both steps return without throwing; a failed SSH Connect
        /// propagates to the caller.
        /// </summary>
        void Connect(bool isRestart) {
            ConnectSshClient(isRestart);
            ConnectForwardedPort(isRestart);
            this.isStart = true;
        }

        /// <summary>
        /// With isRestart true, a client that is still connected is kept; in every other case a new
        /// client is built and connected.
        /// </summary>
        void ConnectSshClient(bool isRestart) {
            if (isRestart) {
                if (sshClient?.IsConnected ?? false) {
                    return;
                }
            }
            var connectionInfo = new PasswordConnectionInfo(this.mSshIp, this.mSshPort, this.mSshUsername, this.mSshPassword);
            this.sshClient = new SshClient(connectionInfo);

            this.sshClient.ErrorOccurred += OnErrorOccurred;
            this.sshClient.Connect();
        }

        /// <summary>
        /// A fresh start (isRestart false) reloads the forwarded credentials and port from the
        /// gateway config. A restart keeps the current property values, and it returns early if the
        /// forward is still running.
        /// </summary>
        private void ConnectForwardedPort(bool isRestart) {
            if (isRestart) {
                if (this.forwardedPortDynamic?.IsStarted ?? false) {
                    return;
                }
            } else {
                mForwardedUserName = mlocalGatewayConfig.GetForwardedUserName();
                mForwardedPassword = mlocalGatewayConfig.GetForwardedPassword();
                this.mForwardedPort = mlocalGatewayConfig.GetForwardedPort();
            }

            // The listener binds mIp:mPort from the constructor, not mForwardedPort.
            this.forwardedPortDynamic = new ForwardedPortDynamic(this.mIp, (uint)this.mPort);
            this.forwardedPortDynamic.Exception += OnForwardedPortException;
            this.sshClient.AddForwardedPort(forwardedPortDynamic);
            // Start runs only after the port has been added to the connected client.
            this.forwardedPortDynamic?.Start();
        }


        /// <summary>
        /// The forward is stopped before the client disconnects. The client's error handler is
        /// detached first, so errors raised during teardown no longer re-enter Dispose.
        /// </summary>
        void Dispose() {
            DisposeForwarded();
            if (sshClient != null) {
                this.sshClient.ErrorOccurred -= OnErrorOccurred;
            }
            this.sshClient?.Disconnect();
            this.sshClient?.Dispose();
            this.sshClient = null;
        }

        /// <summary>
        /// Each step is null-guarded, so with no forward this only clears isStart.
        /// </summary>
        void DisposeForwarded() {
            if (forwardedPortDynamic != null) {
                this.forwardedPortDynamic.Exception -= OnForwardedPortException;
            }
            this.forwardedPortDynamic?.Stop();
            this.sshClient?.RemoveForwardedPort(this.forwardedPortDynamic);
            this.forwardedPortDynamic?.Dispose();
            this.forwardedPortDynamic = null;
            this.isStart = false;
        }

        bool IsConnected() {
            return (this.forwardedPortDynamic?.IsStarted ?? false)
                   && (this.sshClient?.IsConnected ?? false);
        }

        /// <summary>
        /// A session error drops everything. A forward error (below) keeps the session, so ReStart
        /// can add a new forward to it.
        /// </summary>
        void OnErrorOccurred(object sender, ExceptionEventArgs e) {
            this.Dispose();
        }

        void OnForwardedPortException(object sender, ExceptionEventArgs e) {
            this.DisposeForwarded();
        }


        /// <summary>
        /// Teardown exceptions are logged and swallowed.
        /// </summary>
        public override void Stop() {
            try {
                this.Dispose();
            } catch (Exception e) {
                e.StackTrace.TestAndLog(TAG);
            }
        }

        /// <summary>
        /// A connection is made only when startSshServer is true or the config reports a restart;
        /// scheme, ip, port and the other parameters are not read. For example, with startSshServer
        /// false and IsRestart false, nothing connects, but a SOCKS5 descriptor is still returned.
        /// </summary>
        public override NetModel Start(string scheme = null, string ip = null, int port = 0,
            string userName = null, string password = null, string baseProxyType = null, bool startSshServer = false) {
            if (startSshServer) {
                Connect(mlocalGatewayConfig.IsRestart());
            } else {
                if (mlocalGatewayConfig.IsRestart()) {
                    Connect(mlocalGatewayConfig.IsRestart());
                }
            }
            // ForwardedUserName and ForwardedPassword stay null unless they were set or a
            // non-restart Connect loaded them.
            this.mProxyInfo = new ProxyInfo(NetModel.PROTOCOL_BASE_SOFTWARE_TYPE_SOCKS5,
                IPTools.GetLocalIPV4Address(),
                mlocalGatewayConfig.GetForwardedPort(), ForwardedUserName, ForwardedPassword);
            this.startUri = UriInfo.GetUriInfo(mProxyInfo?.ToUriString(), mProxyInfo?.ToUriString());
            return this.startUri.GetAddlNetModel();
        }

        /// <summary>
        /// Passing true keeps a live client and forward instead of rebuilding them.
        /// </summary>
        public override void ReStart() {
            Connect(true);
        }

        public override bool IsAlive() {
            return this.isStart && IsConnected();
        }

        public override UriInfo GetStartUpUri() {
            return startUri;
        }
    }
}
