using Newtonsoft.Json;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// One working group line as LocProxy goes out by it: its type and the local port of its proxy.
    /// </summary>
    public class BaseConfig
    {
        public string ConfigType { get; set; }
        public int Port { get; set; }

        [JsonIgnore]
        public string ConfigData => JsonConvert.SerializeObject(this);
    }
}
