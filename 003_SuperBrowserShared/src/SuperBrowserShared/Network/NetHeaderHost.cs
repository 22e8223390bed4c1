using System;
using System.Collections.Generic;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Spare hosts of one request method, tried in turn. No host list is handed to the client here,
    /// so getHostsIgnoreNull finds none and requests keep their own host.
    /// </summary>
    public class NetHeaderHost
    {
        private static readonly Dictionary<string, NetHeaderHost> hostsByMethod = new Dictionary<string, NetHeaderHost>();

        private readonly List<string> hosts = new List<string>();

        public static NetHeaderHost getHostsIgnoreNull(string method)
        {
            lock (hostsByMethod)
                return hostsByMethod.TryGetValue(method, out var hosts) ? hosts : null;
        }

        public static string[][] HostFmodHeader(string[][] headers)
        {
            return headers;
        }

        public bool isEmpty()
        {
            return hosts.Count == 0;
        }

        public int getUrlindex(string url)
        {
            return hosts.FindIndex(h => url.StartsWith(h, StringComparison.OrdinalIgnoreCase));
        }

        public string getnextUrl(int index)
        {
            return hosts[(index + 1) % hosts.Count];
        }

        public string RecodeFmodURL(string url, int index)
        {
            return url;
        }
    }
}
