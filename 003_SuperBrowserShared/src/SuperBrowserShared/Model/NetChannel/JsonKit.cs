using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.NetChannel
{
    public static class JsonKit
    {
        /// <summary>
        /// The template JSON object with each key set to its value.
        /// </summary>
        public static string MergeString(JsonReplace template, JsonReplace[] replaces)
        {
            var json = JObject.Parse(template.Key);
            foreach (var replace in replaces)
            {
                json[replace.Key] = replace.Value == null ? JValue.CreateNull() : JToken.FromObject(replace.Value);
            }
            return json.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
