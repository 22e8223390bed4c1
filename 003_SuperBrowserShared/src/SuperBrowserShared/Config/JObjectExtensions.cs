using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Config
{
    public static class JObjectExtensions
    {
        /// <summary>
        /// The value under key as a T (the token itself when T is a token type), or defaultValue
        /// when the key is missing or null.
        /// </summary>
        public static T GetValue<T>(this JObject json, string key, T defaultValue)
        {
            JToken token = key == null ? null : json?[key];
            if (token == null || token.Type == JTokenType.Null)
                return defaultValue;
            return token is T same ? same : token.ToObject<T>();
        }

        public static bool HasValue(this JObject json, string key)
        {
            return json.GetValue<JToken>(key, null) != null;
        }
    }
}
