using System;
using System.Net;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// Line probes.
    /// </summary>
    public static class SocketChannelClient
    {
        /// <summary>
        /// Whether url answers an HTTP GET (any status) within timeout ms.
        /// </summary>
        public static bool HttpingLine(string url, int timeout, string proxyType)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url.Contains("://") ? url : proxyType + "://" + url);
                request.Timeout = timeout;
                // With no proxy, the probe goes straight to the line rather than through the
                // system proxy.
                request.Proxy = null;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException e)
            {
                e.Response?.Close();
                // An error status still carries a response and counts as reachable. Timeouts and
                // refused connections have no response, so they give false.
                return e.Response != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
