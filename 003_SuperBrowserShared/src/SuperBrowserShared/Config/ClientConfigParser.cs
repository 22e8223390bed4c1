using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// Writes the client's config (ClientConfigManager) as indented JSON for the pages.
    /// </summary>
    public static class ClientConfigParser
    {
        public static string ToFormatJsonString(JObject config)
        {
            return config.ToString(Formatting.Indented);
        }
    }
}
