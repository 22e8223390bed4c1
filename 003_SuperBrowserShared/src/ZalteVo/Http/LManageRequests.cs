using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Network;

namespace ZalteVo.Http
{
    /// <summary>
    /// The management server's requests: form posts to the store server (QUAVITIX), whose answer text
    /// comes back. The paths are placeholders; no answer throws.
    /// </summary>
    public static class LManageRequests
    {
        /// <summary>Adds a saved password (websiteUrl, browserId, username, password, source) to the profile's list.</summary>
        public static string BrowserPasswordList(Dictionary<string, string> data)
        {
            return Post("/browser/password/list", JObject.FromObject(data));
        }

        /// <summary>A page of the store profiles matching filterKey (isRefresh is sent when given).</summary>
        public static string RequestWebsiteProfileList(int page, int limit, string filterKey, string browserId, int? isRefresh)
        {
            var form = new JObject { { "page", page }, { "limit", limit }, { "filterKey", filterKey ?? "" }, { "browserId", browserId ?? "" } };
            if (isRefresh != null)
                form["isRefresh"] = isRefresh;
            return Post("/website/profile/list", form);
        }

        private static string Post(string path, JObject form)
        {
            return QUAVITIXServerAPI.Post(path, form.ToString()) ?? throw new WebException("no answer from the server at " + path);
        }
    }
}
