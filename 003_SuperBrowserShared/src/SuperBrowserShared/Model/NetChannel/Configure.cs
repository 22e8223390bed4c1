using System.Collections.Generic;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The proxy settings the server hands out: the super proxy (relay host) and the spare lines.
    /// </summary>
    public class Configure
    {
        public static Configure Current { get; set; } = new Configure();

        public string SuperProxyHost { get; set; }
        public int SuperProxyPort { get; set; }
        public string SuperProxyUserName { get; set; }
        public string SuperProxyPassword { get; set; }
        public List<SpareProxyInfo> SpareProxies { get; set; } = new List<SpareProxyInfo>();
        public List<SpareProxyInfo> CurrentProxies { get; set; } = new List<SpareProxyInfo>();
        public List<SpareProxyInfo> CompeteInfos { get; set; } = new List<SpareProxyInfo>();
    }
}
