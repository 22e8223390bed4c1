using System.Collections.Generic;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// A channel's spare lines, shared with Configure.Current.
    /// </summary>
    public class SpareProxyConfig
    {
        public bool IsProxySwitch { get; set; }
        public bool IsTranChannel { get; set; }
        /// <summary>
        /// All three lists start as null until they are assigned, so check them before use.
        /// </summary>
        public List<SpareProxyInfo> CurrentProxyInfos { get; set; }
        public List<SpareProxyInfo> SpareProxyInfos { get; set; }
        public List<SpareProxyInfo> CompeteInfos { get; set; }
    }
}
