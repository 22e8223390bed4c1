using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Network
{
    public static class JsonEnhance
    {
        public static string stringfy(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static string toJsonString(this JObject value)
        {
            // Compact JSON with no indentation or line breaks, unlike JObject.ToString().
            return value.ToString(Formatting.None);
        }
    }
}
