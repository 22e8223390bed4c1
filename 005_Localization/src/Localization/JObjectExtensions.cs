using Newtonsoft.Json.Linq;

namespace Localization
{
    /// <summary>
    /// Extension methods for merging one JObject into another.
    /// </summary>
    public static class JObjectExtensions
    {
        /// <summary>
        /// Merges append into src: nested objects present in both are merged in turn, any other
        /// property of append is added, or replaces src's value under OverWrite.
        /// </summary>
        public static void MergeA(this JObject src, JObject append, JsonMergeSetting setting = JsonMergeSetting.OverWrite)
        {
            foreach (var property in append.Properties())
            {
                var old = src[property.Name];
                if (old is JObject oldObject && property.Value is JObject appendObject)
                {
                    oldObject.MergeA(appendObject, setting);
                }
                else if (old == null || setting == JsonMergeSetting.OverWrite)
                {
                    src[property.Name] = property.Value.DeepClone();
                }
            }
        }
    }
}
