using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.Network
{
    /// <summary>
    /// JSON helpers for the pages' script results.
    /// </summary>
    public static class JsonHandler
    {
        /// <summary>
        /// A script's result text as an object; empty text gives an empty object.
        /// </summary>
        public static JObject ParseResult(string result)
        {
            return string.IsNullOrEmpty(result) ? new JObject() : JObject.Parse(result);
        }

        /// <summary>
        /// Sets key to value and returns the same object, so calls chain.
        /// </summary>
        public static JObject AddJValue(this JObject obj, string key, object value)
        {
            obj[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            return obj;
        }
    }
}
