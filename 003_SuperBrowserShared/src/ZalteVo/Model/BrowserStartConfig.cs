using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ZalteVo.Model
{
    /// <summary>
    /// The shared start settings of the automation browsers, by key; a later value replaces an earlier one.
    /// </summary>
    public class BrowserStartConfig
    {
        public static BrowserStartConfig Instance { get; } = new BrowserStartConfig();

        private readonly Dictionary<string, JToken> values = new Dictionary<string, JToken>();

        public void Set(string key, JToken value)
        {
            lock (values)
                values[key] = value;
        }
    }
}
