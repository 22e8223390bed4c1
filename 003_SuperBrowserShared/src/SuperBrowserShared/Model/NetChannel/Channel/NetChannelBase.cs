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
