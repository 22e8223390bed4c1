/*
 * Batches analytics events in a process-wide static queue and posts them over HTTP as JSON arrays.
 * Track copies the shared PropertiesModel into each event, serializes the event and enqueues the
 * string. When the queue reaches maxCount, Track calls Flush, which drains the queue under
 * lockObj, starts the post on a worker thread and chains it onto posting. As a user observer, the
 * class copies account fields from a login result and clears them on logout.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using SuperBrowserShared;
using SuperBrowserShared.Model;
using System.Text;
using System.Threading.Tasks;

namespace SuperBrowser.Model
{
    public class SensorsAnalysisModel : IUserObserver
    {
        /// <summary>
        /// Shared by every instance and by Track; values set here appear in events tracked
        /// afterwards, not in events already queued.
        /// </summary>
        private static PropertiesModel propertiesModel = new PropertiesModel();
        private static bool isInit = false;
        public static System.Object lockObj = new object();
        private static int maxCount = 10;
        /// <summary>
        /// Holds events as compact JSON strings; Flush parses them back into one array.
        /// </summary>
        private static ConcurrentQueue<string> queue = new ConcurrentQueue<string>();
        /// <summary>
        /// Starts as a completed task so the first Flush has something to chain onto.
        /// </summary>
        private static Task posting = Task.FromResult(0);

        [DllImport("core\\syleza_sa_sdk.dll", EntryPoint = "run_sa", CallingConvention = CallingConvention.Cdecl)]
        public static extern int run_sa(byte[] json);

        public static PropertiesModel Properties => propertiesModel;

        /// <summary>
        /// Queues one event ({"distinct_id", "event", "time", "properties"}: the client's properties and
        /// data); maxCount queued events are posted together.
        /// </summary>
        public static void Track(string eventName, JObject data)
        {
            // Snapshot taken at call time. Keys in data replace same-named properties.
            var properties = JObject.FromObject(propertiesModel);
            if (data != null)
                properties.Merge(data);
            var item = new JObject
            {
                ["distinct_id"] = propertiesModel.syleza_client_device_id,
                ["event"] = eventName,
                ["time"] = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                ["properties"] = properties
            };
            queue.Enqueue(item.ToString(Formatting.None));
            // Example: with maxCount 10, the tenth queued event triggers one post of all ten.
            // Count is read without lockObj, so a concurrent caller may also flush and find the
            // queue already empty.
            if (queue.Count >= maxCount)
                Flush();
        }

        /// <summary>
        /// Posts the queued events as one JSON array to the analytics address (BaseConfig.SensorsUrl),
        /// off the caller's thread; the returned task ends when this and every earlier post have been tried.
        /// </summary>
        public static Task Flush()
        {
            var events = new JArray();
            lock (lockObj)
                while (queue.TryDequeue(out var item))
                    events.Add(JObject.Parse(item));
            // With nothing to send, the caller still gets the chained task of earlier posts.
            if (events.Count == 0)
                return posting;
            var data = Encoding.UTF8.GetBytes(events.ToString(Formatting.None));
            var post = Task.Run(() => HttpUtils.Post(BaseConfig.SensorsUrl, data, "application/json", 2, null, null, UriEncodingName.AnsiX3_41968, 10000, false));
            lock (lockObj)
                return posting = Task.WhenAll(posting, post);
        }

        public void OnLogin(JObject result)
        {
            // A null result or a missing key sets the field to null.
            propertiesModel.syleza_account_type = result?["companyAccClassName"]?.ToString();
            propertiesModel.syleza_phone_number = result?["mobile"]?.ToString();
        }

        public void OnLogout(string userId, string type, string msg)
        {
            // Queued events already carry the account fields from when they were tracked. Flushing
            // first sends them before the fields are cleared for later events.
            Flush();
            propertiesModel.syleza_account_type = propertiesModel.syleza_phone_number = null;
        }

        public void OnPreLogout(string userId, string info)
        {
        }

        /// <summary>
        /// Serialized whole into each event's properties. Unset strings appear as null, and unset
        /// screen sizes appear as 0.
        /// </summary>
        public class PropertiesModel
        {
            [JsonProperty("syleza_platform")] public string syleza_platform { get; set; }
            [JsonProperty("syleza_version")] public string syleza_version { get; set; }
            [JsonProperty("syleza_channel")] public string syleza_channel { get; set; }
            [JsonProperty("syleza_channel_type")] public string syleza_channel_type { get; set; }
            [JsonProperty("syleza_account_type")] public string syleza_account_type { get; set; }
            [JsonProperty("syleza_phone_number")] public string syleza_phone_number { get; set; }
            [JsonProperty("syleza_client_device_id")] public string syleza_client_device_id { get; set; }
            [JsonProperty("syleza_client_type")] public string syleza_client_type { get; set; }

            [JsonProperty("syleza_product_name")]
            public string syleza_product_name { get; set; }

            [JsonProperty("syleza_os01")] public string syleza_os01 { get; set; }
            [JsonProperty("syleza_os_version01")] public string syleza_os_version01 { get; set; }

            [JsonProperty("syleza_screen_height01")]
            public int syleza_screen_height01 { get; set; }

            [JsonProperty("syleza_screen_width01")]
            public int syleza_screen_width01 { get; set; }

            [JsonProperty("syleza_product_series")]
            public string syleza_product_series { get; set; }

            [JsonProperty("syleza_mobile")] public string syleza_mobile { get; set; }
            [JsonProperty("system_type")] public string system_type { get; set; }

            [JsonProperty("syleza_control_source")]
            public string syleza_control_source { get; set; }

            [JsonProperty("devops_type")] public string devops_type { get; set; }
        }
    }
}
