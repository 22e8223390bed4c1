using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Network
{
    public static class JsonUtil
    {
        // A key's value (JObject or JArray), null when missing
        public static dynamic GetDataByKey(JObject data, string key)
        {
            // A null data also gives null; the value comes back as a dynamic JToken.
            return data?[key];
        }

        public static JObject ParseJObject(string text)
        {
            // Throws on empty or malformed text; FromJson gives a default instead.
            return JObject.Parse(text);
        }

        public static string ToJson(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// null for empty or unreadable JSON.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            try
            {
                // Only JSON errors are caught. For a value type T the fallback is default(T), for
                // example 0 for int.
                return string.IsNullOrEmpty(json) ? default(T) : Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return default(T);
            }
        }
    }
}
