using SuperBrowserShared.Config;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The client's local key-value data that the pages set (kept in settings.cfg, Settings).
    /// </summary>
    public class LocalLevelDBBridge
    {
        private static readonly LocalLevelDBBridge instance = new LocalLevelDBBridge();

        public static LocalLevelDBBridge GetInstance() { return instance; }

        public bool SaveData(string key, string value)
        {
            Settings.SetValue("LocalData." + key, value);
            return true;
        }

        public string GetData(string key)
        {
            return Settings.GetValue<string>("LocalData." + key, null);
        }

        /// <summary>Whether a page asked for another clear while one ran ("alwaysOpen" set); the request is taken.</summary>
        public bool IsAlwaysOpen()
        {
            if (string.IsNullOrEmpty(GetData("alwaysOpen")))
                return false;
            SaveData("alwaysOpen", null);
            return true;
        }
    }
}
