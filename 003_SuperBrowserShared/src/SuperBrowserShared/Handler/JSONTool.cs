using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Handler
{
    public static class JSONTool
    {
        /// <summary>
        /// The value under a settings key such as "cons.cur.hostname": the key itself, else the
        /// dotted path; null without one.
        /// </summary>
        public static string GetString(JObject data, string key)
        {
            return (data?[key] ?? data?.SelectToken(key))?.ToString();
        }

        /// <summary>
        /// The text as a JSON object; null when it is not one.
        /// </summary>
        public static JObject Str2Json(string text)
        {
            return SuperBrowserShared.Network.JsonUtil.FromJson<JObject>(text);
        }
    }
}
