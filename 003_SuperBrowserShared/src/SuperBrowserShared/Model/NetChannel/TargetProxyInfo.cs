/*
 * Holds a target proxy's host and integer port, read from and written to JSON as host and port.
 */
using Newtonsoft.Json;

namespace SuperBrowserShared.Model.NetChannel
{
    public class TargetProxyInfo
    {
        private string _host;

        [JsonProperty("host")]
        public string Host { get => _host; set => _host = value; }

        private int _port;

        [JsonProperty("port")]
        public int Port { get => _port; set => _port = value; }
    }
}
