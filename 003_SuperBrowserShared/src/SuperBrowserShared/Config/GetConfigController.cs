using System.Net;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// Fetches a server config (JSON); null when the server can't be reached or answers no object.
    /// </summary>
    public static class GetConfigController
    {
        public static JObject GetNetConfig(string url)
        {
            try
            {
                using (var client = new WebClient())
                    return JObject.Parse(client.DownloadString(url));
            }
            catch (System.Exception e)
            {
                Tracker.D("GetConfigController", url, e);
                return null;
            }
        }

        public static JObject GetNetConfigV4(string url)
        {
            return GetNetConfig(url);
        }
    }
}
