/*
 * Holds process-wide settings in one shared instance: a resource hash version string and a
 * Classify dictionary read by key. Both start empty.
 */
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Settings every browser gets (domain white rules, resource version); none are set here.
    /// </summary>
    public class SharedGlobalSetting
    {
        public static SharedGlobalSetting Instance { get; } = new SharedGlobalSetting();

        public string ResourceHashVersion { get; set; } = "";

        public Dictionary<string, object> Classify { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Returns null for a missing key, so a null result cannot tell a missing key from one
        /// stored with a null value.
        /// </summary>
        public object GetValueByClassify(string key)
        {
            return Classify.TryGetValue(key, out object value) ? value : null;
        }

        public static void awe()
        {
        }
    }
}
