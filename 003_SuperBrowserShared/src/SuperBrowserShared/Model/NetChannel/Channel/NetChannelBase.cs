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
