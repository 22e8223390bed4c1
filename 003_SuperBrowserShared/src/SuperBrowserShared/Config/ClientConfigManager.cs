using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// The client's own config: its environment (settings.cfg's "ENVIRONMENT", RELEASE when unset),
    /// version, chosen net line and API address prefixes.
    /// </summary>
    public class ClientConfigManager
    {
        private static readonly ClientConfigManager instance = new ClientConfigManager();

        public static ClientConfigManager GetInstance() { return instance; }

        public ClientEnvironment GetEnvironment()
        {
            return Settings.GetValue("ENVIRONMENT", ClientEnvironment.RELEASE);
        }

        public JObject GetClientConfig()
        {
            return new JObject
            {
                { "environment", GetEnvironment().ToString() },
                { "version", ApplicationInfo.Version.ToString() },
                { "net_line", ServerApiConfig.SelectNetLineKey },
                { "api_pre_url", ServerApiConfig.GetApiPreUrlInfo() }
            };
        }
    }
}
