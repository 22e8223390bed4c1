using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The manager's settings, kept in memory; a missing one gives its default.
    /// </summary>
    public static class SettingManageModel
    {
        public static readonly SettingCache CacheData = new SettingCache();

        public static object Internal_GetSetting(string browserId, string key, object defaultValue)
        {
            // Settings are global; browserId is not consulted.
            return CacheData.Data.Values.TryGetValue(key, out object value) ? value : defaultValue;
        }

        public static object GetSetting(string browserId, string key, object defaultValue)
        {
            return Internal_GetSetting(browserId, key, defaultValue);
        }

        public class SettingCache
        {
            public SettingData Data { get; } = new SettingData();
        }

        public class SettingData
        {
            public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

            public T Get<T>(string key) where T : new()
            {
                lock (Values)
                {
                    if (!Values.TryGetValue(key, out object value))
                    {
                        // A missing key stores a new T, so later calls return that same instance.
                        Values[key] = value = new T();
                    }

                    // A value stored under this key with another type makes the cast throw
                    // InvalidCastException.
                    return (T)value;
                }
            }
        }
    }
}
