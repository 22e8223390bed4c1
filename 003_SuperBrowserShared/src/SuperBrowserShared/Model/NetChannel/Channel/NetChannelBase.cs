using System;
using System.Collections.Generic;

namespace SuperBrowserShared.Model.NetChannel.Channel
{
    /// <summary>
    /// Shared base for every network channel in the proxy chain; subclasses override Start, Stop
    /// and the start-up URI methods.
    /// </summary>
    public abstract class NetChannelBase : INetChannel
    {
        public String ProxyTag { get; private set; } //代理标签
        public String ChannelTag { get; private set; } //通道标签

        private readonly INetChannel mINetChannelBase;

        /// <summary>
        /// Defaults to true, so a subclass that does not override this counts as a root channel.
        /// </summary>
        public virtual Boolean IsRoot { get { return true; } }

        public NetChannelBase(INetChannel iNetChannelBase,String channelTag,String proxyTag)
        {
        }

        protected NetChannelBase()
        {
        }

        public SpareProxyConfig SpareProxyConfig { get; set; }

        public LocalGatewayConfig LocalGatewayConfig { get; set; }

        /// <summary>
        /// A channel with the base behaviour only: the browser goes out by its own proxy settings.
        /// </summary>
        public static NetChannelBase NewBaseChannelInstance(string browserId)
        {
            return new BaseChannel();
        }

        /// <summary>
        /// Stops every channel the manager keeps.
        /// </summary>
        public static void Clear()
        {
            NetChannelManager.Moinitr();
        }

        private sealed class BaseChannel : NetChannelBase
        {
        }

        #region relay chain (NetworkRelayChanenl)

        protected const string Socks5 = "socks5";
        protected const string TargetUserSplitCharacter = "|";
        protected const string TargetPasswordSplitCharacter = "|";

        /// <summary>
        /// Lines in use by a relay; a relay stopped without a stop callback drops its line.
        /// </summary>
        protected static readonly HashSet<string> mLineCache = new HashSet<string>();
        protected static readonly object mLineCacheLock = new object();
        protected static readonly System.Collections.Concurrent.ConcurrentDictionary<string, int> mBrowserIdCounter = new System.Collections.Concurrent.ConcurrentDictionary<string, int>();

        protected string mBrowserId;
        protected string lineId;
        protected int LocalReceiveBufferSize;
        protected int ReceiveBufferSize;
        protected string SocketType;
        protected bool IsTSGN;
        protected int ProxyMaxTryCount = 3;
        protected ProxyModel mRemoteProxyModel;
        protected ProxyModel mLocalProxyModel;
        protected ServerModel mLocalServerModel;
        protected readonly List<ServerModel> mAuthServerList = new List<ServerModel>();
        protected Action StopResultCallBack;
        private ServerModel serverModel;

        public string BrowserId { get => mBrowserId; set => mBrowserId = value; }
        public string LineId { get => lineId; set => lineId = value; }
        public string Scheme { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string TargetIp { get; set; }
        public int TargetPort { get; set; }
        public string TargetUserName { get; set; }
        public string TargetPassword { get; set; }

        /// <summary>
        /// The relay's local server; it carries connections to this channel's target.
        /// </summary>
        public ServerModel ServerModel
        {
            get { return serverModel ?? (ServerModel = new ServerModel()); }
            set { serverModel = value; if (value != null) value.Owner = this; }
        }

        /// <summary>
        /// The local address the relay's server listens on for this user (loopback).
        /// </summary>
        protected string GetAssignCountryIpAddress(string userName)
        {
            return "127.0.0.1";
        }

        /// <summary>
        /// Allots another upstream proxy than the current one (null when there is none).
        /// </summary>
        protected void RemoteProxyAllot(ProxyModel exclude)
        {
            var current = exclude ?? mRemoteProxyModel ?? new ProxyModel { IP = ServerModel.Ip };
            mRemoteProxyModel = ProxyAllot.Instance.GetOutcomeProxy(UserName, out _, LineId, 4, 2, true, current);
        }

        /// <summary>
        /// The relay's local endpoint, as the browser's start-up proxy.
        /// </summary>
        protected List<UriInfo> BuildStartUpProxyUrl()
        {
            return new List<UriInfo> { new UriInfo { scheme = Scheme, ip = ServerModel.Ip, port = ServerModel.Port, userName = TargetUserName ?? UserName, password = TargetPassword ?? Password } };
        }

        #endregion

        public Boolean isChannelBaseProxyTag(String tag) { return true; }
        /// <summary>
        /// query defaults to an empty string, so callers without a query can omit it.
        /// </summary>
        protected UriInfo FormatUri(String scheme, String userName, String password, String ip, int port, String query = "")
        {
            return null;
        }
        public virtual UriInfo GetStartUpUri()
        {
            return null;
        }

        public virtual List<UriInfo> GetStartUpProxyUrl()
        {
            return null;
        }

        public virtual Boolean IsAlive()
        {
            return true;
        }

        public virtual void ReStart()
        {
        }
        /// <summary>
        /// Every parameter is optional, so subclasses can be started with no arguments and fall
        /// back to their own fields.
        /// </summary>
        public virtual NetModel Start(string scheme = null,string ip = null,int port = 0, string userName = null, string password = null,string baseProxyType = null,bool startSshServer = false)
        {
            return null;
        }

        public virtual void Stop()
        {
        }

        public INetChannel FindNetChannel(Type clazz)
        {
            return null;
        }
    }
}
