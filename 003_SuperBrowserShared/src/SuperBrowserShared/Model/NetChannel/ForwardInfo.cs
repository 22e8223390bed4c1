/*
 * Holds a host and port mapped to JSON as host and port; UsedLine has no JsonProperty name and
 * starts as true.
 */
using Newtonsoft.Json;

namespace SuperBrowserShared.Model.NetChannel
{
    public class ForwardInfo
    {
        private string _host;

        [JsonProperty("host")]
        public string Host { get => _host; set => _host = value; }

        private int _port;

        [JsonProperty("port")]
        public int Port { get => _port; set => _port = value; }

        public bool UsedLine { get; set; } = true;
    }
}
