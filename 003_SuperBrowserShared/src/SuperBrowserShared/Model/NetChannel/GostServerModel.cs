using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The election server's answer for a gost line: status, the node's address and the local proxy's config.
    /// </summary>
    public class GostServerModel
    {
        public string status;
        public string ip;
        public JObject config;
    }
}
