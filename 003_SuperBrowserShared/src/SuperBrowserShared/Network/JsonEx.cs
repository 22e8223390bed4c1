using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// A JSON object read from text (or from another JsonEx); text that is not an object gives an empty one.
    /// </summary>
    public class JsonEx
    {
        private readonly JObject json;

        public JsonEx(string text)
        {
            try
            {
                json = JObject.Parse(text);
            }
            catch (JsonException)
            {
                json = new JObject();
            }
        }

        public JsonEx(JsonEx other)
        {
            json = other.json;
        }

        public string getString(string key)
        {
            return json.Value<string>(key);
        }

        /// <summary>
        /// Empty text gives a new T.
        /// </summary>
        public static T parse<T>(string text) where T : new()
        {
            return string.IsNullOrEmpty(text) ? new T() : JsonConvert.DeserializeObject<T>(text);
        }
    }
}
