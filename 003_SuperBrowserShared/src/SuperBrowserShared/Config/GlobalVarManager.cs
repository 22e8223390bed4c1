using System.Collections.Concurrent;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// Values shared by the client while it runs.
    /// </summary>
    public static class GlobalVarManager
    {
        public const string BILL_TYPE = "BILL_TYPE";

        public const string KEY_VALUE_ALL_URL = "KEY_VALUE_ALL_URL";

        public const string KEY_VALUE_USER_TMBROWSER = "KEY_VALUE_USER_TMBROWSER";

        private static readonly ConcurrentDictionary<string, object> values = new ConcurrentDictionary<string, object>();

        public static int GetInt(string key, int defaultValue)
        {
            // A value stored with another type reads as the default, e.g. the string "5" read
            // through GetInt gives defaultValue.
            return values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            // Overwrites any earlier value under the key, whatever its type.
            values[key] = value;
        }
    }
}
