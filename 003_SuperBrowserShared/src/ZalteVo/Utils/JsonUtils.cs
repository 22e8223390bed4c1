using Newtonsoft.Json.Linq;

namespace ZalteVo.Utils
{
    public static class JsonUtils
    {
        /// <summary>The key's value as an int; defaultValue when it is missing or not a number.</summary>
        public static int GetIntFromJson(JObject json, string key, int defaultValue)
        {
            JToken value = json?[key];
            return value != null && int.TryParse(value.ToString(), out int result) ? result : defaultValue;
        }

        /// <summary>The text as a JSON object; throws when it is not one.</summary>
        public static JObject ToJObject(string json)
        {
            return JObject.Parse(json);
        }
    }
}
