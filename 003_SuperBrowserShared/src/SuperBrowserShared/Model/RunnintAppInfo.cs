/*
 * Data record for Newtonsoft.Json in which each property maps to the snake_case key named in its
 * attribute, so renaming a C# property leaves the JSON keys unchanged.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SuperBrowserShared.Model
{
    public class RunnintAppInfo
    {
        [JsonProperty("machine_string_new")]
        public string MachineStringNew { get; set; }

        [JsonProperty("client_version")]
        public string ClientVersion { get; set; }
        [JsonProperty("client_os")]
        public string ClientOs { get; set; }
        [JsonProperty("company_id")]
        public string CompanyId { get; set; }
        [JsonProperty("user_id")]
        public string UserId { get; set; }
        /// <summary>
        /// Serialized as a JSON array of strings; by default a null list is written as null.
        /// </summary>
        [JsonProperty("running_app_arr")]
        public List<string> RunningAppArr { get; set; }
        
    }
}
