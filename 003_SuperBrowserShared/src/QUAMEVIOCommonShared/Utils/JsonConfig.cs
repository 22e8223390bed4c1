using Newtonsoft.Json;

namespace QUAMEVIOCommonShared.Utils
{
    public static class JsonConfig
    {
        /// <summary>
        /// obj as JSON text; indented lays it out on several lines.
        /// </summary>
        public static string GetJson(object obj, bool indented)
        {
            return JsonConvert.SerializeObject(obj, indented ? Formatting.Indented : Formatting.None);
        }
    }
}
