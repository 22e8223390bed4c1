using Newtonsoft.Json.Linq;

namespace Localization
{
    /// <summary>
    /// Extension methods for merging one JObject into another.
    /// </summary>
    public static class JObjectExtensions
    {
        /// <summary>
        /// The body is empty, so the source object is left unchanged whatever the setting.
        /// </summary>
        public static void MergeA(this JObject src, JObject append, JsonMergeSetting setting = JsonMergeSetting.OverWrite)
        {
        }
    }
}
