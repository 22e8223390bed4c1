using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Helpers;
using SuperBrowserShared.Model;

namespace SuperBrowserCommonShared.Extention
{
    /// <summary>
    /// JSON 取值与转换；取不到的值给 "" / 0 / false / null
    /// </summary>
    public static class JsonExtention
    {
        /// <summary>
        /// A string as it is, a JSON value as its text, other JSON as compact JSON, null as "".
        /// </summary>
        public static string GetString(this object obj)
        {
            switch (obj)
            {
                case null: return "";
                // JValue is checked before JToken because it is also a JToken, and ToString on it
                // would keep the quotes: the JSON string "abc" gives abc, not "abc" in quotes.
                case JValue value: return value.Value?.ToString() ?? "";
                // Objects and arrays come back as one-line JSON, such as {"a":1}.
                case JToken token: return token.ToString(Formatting.None);
                default: return obj.ToString();
            }
        }

        public static string GetString(this JObject obj, string key, string defaultValue = "")
        {
            // A missing key and an explicit JSON null both give defaultValue; an empty string
            // stays empty.
            return obj?[key] == null || obj[key].Type == JTokenType.Null ? defaultValue : obj[key].GetString();
        }

        public static int GetInt(this JToken token)
        {
            // A null token reads as "" and gives 0, as does unparsable text such as "1.5"; the
            // JSON number 3 reads as "3" and gives 3.
            int.TryParse(token.GetString(), out int value);
            return value;
        }

        public static int GetInt(this JObject obj, string key)
        {
            // Both a null object and a missing key give 0.
            return obj?[key].GetInt() ?? 0;
        }

        public static bool GetBool(this JObject obj, string key)
        {
            string value = obj.GetString(key);
            // Only "1" or "true" in any case count as true; "yes", "2" and a missing key are
            // false.
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public static double GetDouble(this JObject obj, string key)
        {
            // A missing or unparsable value gives 0.0.
            double.TryParse(obj.GetString(key), out double value);
            return value;
        }

        public static JObject GetJObject(this JToken token)
        {
            return token as JObject;
        }

        public static bool IsEquipNullOrEmpty(this JObject obj)
        {
            // An object with no properties counts as empty, the same as null.
            return obj == null || !obj.HasValues;
        }

        public static bool IsEmptyString(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static bool IsEmpty<T>(this T[] array)
        {
            return array == null || array.Length == 0;
        }

        /// <summary>
        /// The text's JSON object, or null when it is none.
        /// </summary>
        public static JObject Parse2JObject(this string text)
        {
            // Any parse failure, including null text or a top-level array, gives null instead of
            // throwing.
            try
            {
                return JObject.Parse(text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void TryAdd(this JObject obj, string key, JToken value)
        {
            // An existing key keeps its value, and the new value is dropped.
            if (!obj.ContainsKey(key))
                obj.Add(key, value);
        }

        public static JToken CloneJsonObject(this JToken token)
        {
            // A deep copy, so edits to the clone leave the source untouched; null gives null.
            return token?.DeepClone();
        }

        public static T JsonDeSerialize<T>(this JToken token)
        {
            return token.ToObject<T>();
        }

        public static string JsonSerialize(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T JsonSerialize<T>(this object obj)
        {
            // Converts by a JSON round trip, so only what serializes carries over into T.
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj));
        }

        public static void AsFileWriter(this string text, string path)
        {
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// The text AES-encrypted with the key (SecurityHelper), or null when that fails.
        /// </summary>
        public static string GetEncryptStr(this string text, string key, bool autoInit = false)
        {
            try
            {
                return SecurityHelper.AESEncryptString(text, key);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string GetOrDefault(this string text, string defaultValue)
        {
            return string.IsNullOrEmpty(text) ? defaultValue : text;
        }

        public static ISystemManagerBack QueryObserverSystemManagerBack(this IUserObserver[] observers)
        {
            // The first observer that implements ISystemManagerBack, or null when none does.
            return observers.OfType<ISystemManagerBack>().FirstOrDefault();
        }

        public static ObserveHandler<ISystemManagerBack> GetObserveHandler(this IUserObserver[] observers)
        {
            // Observers that don't implement ISystemManagerBack are left out.
            return new ObserveHandler<ISystemManagerBack>(observers.OfType<ISystemManagerBack>());
        }
    }
}
