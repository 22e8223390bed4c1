/*
 * One spare upstream proxy read from JSON: ip, port, username, password and type, all as strings.
 */
using Newtonsoft.Json;
using System;

namespace SuperBrowserShared.Model.NetChannel
{
    public class SpareProxyInfo
    {
        private string _ip;

        [JsonProperty("ip")]
        public string Ip { get => _ip; set => _ip = value; }

        /// <summary>
        /// Port is text; the channel factory turns it into an int with Convert.ToInt32, so a
        /// non-numeric value fails there.
        /// </summary>
        private string _port;

        [JsonProperty("port")]
        public string Port { get => _port; set => _port = value; }

        private string _username;

        [JsonProperty("username")]
        public string Username { get => _username; set => _username = value; }

        private string _password;

        [JsonProperty("password")]
        public string Password { get => _password; set => _password = value; }

        private string _type;

        [JsonProperty("type")]
        public string Type { get => _type; set => _type = value; }
    }
}
