using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using SuperBrowserShared.Model;

namespace SuperBrowser.Model
{
    public class SensorsAnalysisModel : IUserObserver
    {
        /// <summary>
        /// This is static, so every instance and observer shares one set of properties.
        /// </summary>
        private static PropertiesModel propertiesModel = new PropertiesModel();
        private static bool isInit = false;
        public static System.Object lockObj = new object();
        private static int maxCount = 10;
        /// <summary>
        /// Several threads can enqueue and dequeue here without taking lockObj.
        /// </summary>
        private static ConcurrentQueue<string> queue = new ConcurrentQueue<string>();

        /// <summary>
        /// The entry point must be exported with the cdecl convention, or the stack is left
        /// unbalanced after each call. Only a pointer to the array's first byte is passed, with no
        /// length, so the native side has to find the end of the JSON itself.
        /// </summary>
        [DllImport("core\\syleza_sa_sdk.dll", EntryPoint = "run_sa", CallingConvention = CallingConvention.Cdecl)]
        public static extern int run_sa(byte[] json);

        public void OnLogin(JObject result)
        {
        }

        public void OnLogout(string userId, string type, string msg)
        {
        }

        public void OnPreLogout(string userId, string info)
        {
        }

        /// <summary>
        /// The JsonProperty names fix the wire keys, so renaming a C# property does not change the
        /// output.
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

            /// <summary>
            /// These are ints, so they serialize as JSON numbers and are 0 when unset rather than
            /// omitted.
            /// </summary>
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
