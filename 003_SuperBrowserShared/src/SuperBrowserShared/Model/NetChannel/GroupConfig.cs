using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// A group line's config: what was elected for it, its key and start-up address, TLS use.
    /// </summary>
    public class GroupConfig : BaseConfig
    {
        public JToken ConfigInfo { get; set; }
        public string Keys { get; set; }
        public string Startup_Ip { get; set; }
        public int Startup_Port { get; set; }
        public bool UseTlS { get; set; }
        public V2RayTlS V2RayTlS { get; set; }
    }
}
