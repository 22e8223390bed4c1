using System;
using Newtonsoft.Json;

namespace ZalteVo.Utils
{
    public static class JsonSerializationHelper
    {
        /// <summary>Reads the JSON as a T; false (and the default) when it is empty or not a T.</summary>
        public static bool TryParseObject<T>(string json, out T value)
        {
            value = default(T);
            try
            {
                if (string.IsNullOrEmpty(json))
                    return false;
                value = JsonConvert.DeserializeObject<T>(json);
                return value != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
