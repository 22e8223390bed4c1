/*
 * Holds the local proxy settings a browser channel connects through, read from and written to JSON
 * under snake_case names such as proxy_type and is_self_vps.
 */
using Newtonsoft.Json;

namespace SuperBrowserShared.Model.NetChannel
{
    public class LocalProxyInfo
    {
        private string _proxyType;

        [JsonProperty("proxy_type")]
        public string ProxyType { get => _proxyType; set => _proxyType = value; }

        private string _host;

        [JsonProperty("host")]
        public string Host { get => _host; set => _host = value; }

        private int _port;

        /// <summary>
        /// Port is an int, unlike the string port of SpareProxyInfo; a missing key leaves 0.
        /// </summary>
        [JsonProperty("port")]
        public int Port { get => _port; set => _port = value; }

        private string _username;

        [JsonProperty("username")]
        public string Username { get => _username; set => _username = value; }

        private string _password;

        [JsonProperty("password")]
        public string Password { get => _password; set => _password = value; }

        private string _scheme;

        [JsonProperty("scheme")]
        public string Scheme { get => _scheme; set => _scheme = value; }

        /// <summary>
        /// is_self_vps is kept as a string, not a bool; a missing key leaves it null.
        /// </summary>
        private string _isSelfVps;

        [JsonProperty("is_self_vps")]
        public string IsSelfVps { get => _isSelfVps; set => _isSelfVps = value; }
    }
}
