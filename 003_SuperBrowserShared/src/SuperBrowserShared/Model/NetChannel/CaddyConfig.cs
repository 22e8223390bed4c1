using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// A caddy site: TLS on Port for Domain, reverse-proxied to ReverseUpStreamUrl:ReverseUpStreamPort
    /// ("default" is this machine). TlsData is the Caddyfile "tls cert key" line.
    /// </summary>
    public class CaddyConfig
    {
        public int Port { get; set; }
        public string TlsData { get; set; }
        public string Domain { get; set; }
        public string ReverseUpStreamUrl { get; set; }
        public int ReverseUpStreamPort { get; set; }

        /// <summary>
        /// The site as caddy's JSON config.
        /// </summary>
        public string GetJsonString()
        {
            var upstream = (ReverseUpStreamUrl == "default" ? "127.0.0.1" : ReverseUpStreamUrl) + ":" + ReverseUpStreamPort;
            var server = new JObject
            {
                ["listen"] = new JArray(":" + Port),
                ["routes"] = new JArray(new JObject { ["handle"] = new JArray(new JObject { ["handler"] = "reverse_proxy", ["upstreams"] = new JArray(new JObject { ["dial"] = upstream }) }) }),
            };
            var config = new JObject { ["apps"] = new JObject { ["http"] = new JObject { ["servers"] = new JObject { ["srv0"] = server } } } };
            var tls = TlsData?.Split(' ');
            if (tls != null && tls.Length == 3)
            {
                config["apps"]["tls"] = new JObject { ["certificates"] = new JObject { ["load_files"] = new JArray(new JObject { ["certificate"] = tls[1], ["key"] = tls[2] }) } };
            }
            return config.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
