using System.Collections.Generic;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The upstream relay proxies the client may allot, and the ones in use.
    /// </summary>
    public static class ProxyServerResourceCollection
    {
        public static readonly List<ProxyModel> mIpResources = new List<ProxyModel>();

        public static readonly HashSet<string> mInUse = new HashSet<string>();

        /// <summary>
        /// Releases the allotment made for a relay's local address.
        /// </summary>
        public static void TerminateProxyAllot(string startIp)
        {
            lock (mInUse)
            {
                mInUse.Remove(startIp);
            }
        }
    }
}
