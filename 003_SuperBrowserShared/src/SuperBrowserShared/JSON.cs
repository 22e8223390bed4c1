using Newtonsoft.Json;

namespace SuperBrowserShared
{
    public static class JSON
    {
        public static string Serialize(object value)
        {
            // Default Json.NET settings: no indentation, null members included.
            return JsonConvert.SerializeObject(value);
        }
    }
}
