using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalteVo.Extensions
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Uses default Newtonsoft settings, so a null value gives "null".
        /// </summary>
        public static string ToJson(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>Calls action with each top-level key and value, in order.</summary>
        public static void ToKeyValue(this JObject json, Action<string, JToken> action)
        {
            // Only top-level properties are visited. A nested object is passed whole as a JToken.
            foreach (var property in json.Properties())
                action(property.Name, property.Value);
        }
    }
}
