using System.Linq;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// Allots an upstream relay proxy from ProxyServerResourceCollection.
    /// </summary>
    public class ProxyAllot
    {
        public static readonly ProxyAllot Instance = new ProxyAllot();

        /// <summary>
        /// The first resource other than exclude; null when there is none. The other arguments
        /// (line, API priority model, kind, retry) choose among resources of one pool, which here is
        /// one list.
        /// </summary>
        public ProxyModel GetOutcomeProxy(string userName, out string region, string lineId, int proxyUseModel, int kind, bool retry, ProxyModel exclude = null)
        {
            region = null;
            lock (ProxyServerResourceCollection.mIpResources)
            {
                return ProxyServerResourceCollection.mIpResources.FirstOrDefault(p => exclude == null || p.IP != exclude.IP || p.Port != exclude.Port);
            }
        }
    }
}
