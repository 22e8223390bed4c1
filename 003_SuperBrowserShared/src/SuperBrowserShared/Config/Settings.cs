using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Network;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// The client's settings: names of the config sections, the local config file
    /// (sysconfig.cfg in the config folder) and values kept in settings.cfg beside it.
    /// </summary>
    public static class Settings
    {
        public const string KEY_API_URL_CONFIG = "API_URL_CONFIG";
        public const string KEY_API_URL_PRE_CONFIG = "API_URL_PRE_CONFIG";
        public const string KEY_NET_LINE_CONFIG = "NET_LINE_CONFIG";
        public const string KEY_SIP_CONFIG = "SIP_CONFIG";
        public const string KEY_LINE_LIST = "LINE_LIST";
        public const string KEY_NET_LINE_KEY = "NET_LINE_KEY";
        public const string KEY_SIP_LINE_KEY = "SIP_LINE_KEY";
        public const string KEY_CHANNEL = "CHANNEL";
        public const string KEY_CHANNEL_DEFAULT = "CHANNEL_DEFAULT";
        public const string KEY_CHANNEL_DISKNO = "CHANNEL_DISKNO";
        public const string KEY_CHANNEL_POSITION = "CHANNEL_POSITION";

        private static readonly object valuesLock = new object();
        private static JObject values;

        /// <summary>
        /// User agent of the client's own requests (none set: the framework's default).
        /// </summary>
        public static string UserAgent;

        /// <summary>
        /// Network type the next requests go out on; -1 is not chosen yet.
        /// </summary>
        public static int NetWorkType { get; private set; } = -1;

        private static string ValuesFile => Path.Combine(Network.Global.CONFIGPATH, "settings.cfg");

        /// <summary>
        /// Reads the kept values again.
        /// </summary>
        public static void Init()
        {
            lock (valuesLock)
                values = File.Exists(ValuesFile) ? JObject.Parse(File.ReadAllText(ValuesFile)) : new JObject();
        }

        public static string GetConfigFileName()
        {
            return Path.Combine(Network.Global.CONFIGPATH, "sysconfig.cfg");
        }

        public static T GetValue<T>(string key, T defaultValue)
        {
            lock (valuesLock)
            {
                if (values == null)
                    Init();
                return values.GetValue(key, defaultValue);
            }
        }

        public static void SetValue(string key, object value)
        {
            lock (valuesLock)
            {
                if (values == null)
                    Init();
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Directory.CreateDirectory(Network.Global.CONFIGPATH);
                File.WriteAllText(ValuesFile, values.ToString(Formatting.Indented));
            }
        }

        public static void SetNetWorkType(int type)
        {
            NetWorkType = type;
        }

        /// <summary>
        /// Sends the API-key requests; its address comes from the hidden strings, so it has none here.
        /// </summary>
        public static InterfaceProvider GetInterfaceProvider()
        {
            return new InterfaceProvider();
        }
    }
}
