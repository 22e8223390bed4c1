/*
 * Describes a relay server for JSON exchange: its IP and region, white and black lists of strings,
 * a numeric cloud region key, and the secret key, user ID and machine string that go with it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SuperBrowserShared.Model.NetChannel
{

    public class RelayInfo
    {
        private string _ip;

        [JsonProperty("ip")]
        public string Ip { get => _ip; set => _ip = value; }

        private string _region;

        [JsonProperty("region")]
        public string Region { get => _region; set => _region = value; }

        /// <summary>
        /// With Newtonsoft's default settings a whitelist or blacklist key absent from the JSON
        /// leaves the list null, not empty.
        /// </summary>
        private List<string> _whiteList;

        [JsonProperty("whitelist")]
        public List<string> WhiteList { get => _whiteList; set => _whiteList = value; }

        private List<string> _blackList;

        [JsonProperty("blacklist")]
        public List<string> BlackList { get => _blackList; set => _blackList = value; }


        /// <summary>
        /// An absent cloud_region_key gives 0.
        /// </summary>
        private int _cloudRegionKey;

        [JsonProperty("cloud_region_key")]
        public int CloudRegionKey { get => _cloudRegionKey; set => _cloudRegionKey = value; }

        private string _secretKey;

        [JsonProperty("secret_key")]
        public string SecretKey { get => _secretKey; set => _secretKey = value; }

        private string _userid;

        [JsonProperty("user_id")]
        public string UserID { get => _userid; set => _userid = value; }

        private string _machine_string;

        [JsonProperty("machine_string")]
        public string MachineString { get => _machine_string; set => _machine_string = value; }

    }
}
