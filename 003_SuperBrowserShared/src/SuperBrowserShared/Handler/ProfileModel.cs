using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Handler
{
    /// <summary>
    /// The client's profile settings ("cons.cur.*"): as set, their defaults and the merged result.
    /// </summary>
    public static class ProfileModel
    {
        public static JObject data = new JObject();

        public static JObject defaultData = new JObject();

        public static JObject finalData = new JObject();
    }
}
