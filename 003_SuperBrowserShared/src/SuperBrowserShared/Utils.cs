using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Modules;

namespace SuperBrowserShared
{
    /// <summary>
    /// Shared helpers of the modules.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>To-do upload items handed out to the page (ToDoModule.GetToDoInfo), by upload id, until UploadFile claims them.</summary>
        public static readonly ConcurrentDictionary<string, ToDoModule.UploadInfo> UploadIdMap = new ConcurrentDictionary<string, ToDoModule.UploadInfo>();

        /// <summary>The field's text, or null when the field is missing or null.</summary>
        public static string GetSafeString(JObject obj, string key)
        {
            JToken token = obj?[key];
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }

        /// <summary>The program's install folder.</summary>
        public static string GetAppSetupPath()
        {
            return BaseConfig.AppPath;
        }

        public static string AsJson(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
