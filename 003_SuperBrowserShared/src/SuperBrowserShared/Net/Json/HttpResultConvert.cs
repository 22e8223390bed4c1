/*
 * Reads values from server JSON replies without letting bad input throw: each parser catches its
 * failure and returns null, or the type's default. The Parse helpers that take a key accept a null
 * JObject, and ParseInteger builds on ParseString.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Net.Json
{
    /// <summary>
    /// 解析服务器返回的 JSON；无法解析或没有该键时返回 null（整数为 0）
    /// </summary>
    public static class HttpResultConvert
    {
        public static JObject ParseJObject(string json)
        {
            try
            {
                return JObject.Parse(json);
            }
            catch (Exception)
            {
                // Any parse failure lands here, including valid JSON that is not an object, such
                // as "[1]".
                return null;
            }
        }

        public static T ParseJson<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static string ParseString(JObject data, string key)
        {
            return data?[key]?.ToString();
        }

        /// <summary>
        /// A plain value comes back as its .NET value (a string as string), anything else as the JToken.
        /// </summary>
        public static object ParseObject(JObject data, string key)
        {
            JToken token = data?[key];
            return token is JValue value ? value.Value : token;
        }

        public static int ParseInteger(JObject data, string key)
        {
            // On failure TryParse leaves result at 0, so "42" gives 42 while "12.5", "abc" or a
            // missing key all give 0.
            int.TryParse(ParseString(data, key), out int result);
            return result;
        }
    }
}
