using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Network
{
    public static class JsonUtil
    {
        public static JObject ParseJObject(string text)
        {
            return JObject.Parse(text);
        }
    }
}
