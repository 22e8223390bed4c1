using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// Posts an event to the pages: the pages' JS callback named by the event's url, with its type and data.
    /// </summary>
    public static class JsbHttpUtil
    {
        /// <summary>The pages' JS callbacks; set when the host registers a module (BaseNativeModule.Callback).</summary>
        public static IJSCallback Page { get; set; }

        public static void PostEventToFe(HttpParam param)
        {
            Page?.CallJSCallback(param.url, new JObject { ["type"] = param.type, ["data"] = param.data == null ? JValue.CreateNull() : JToken.FromObject(param.data) }, null);
        }

        /// <summary>An event of the client's own pages; the host has one set of pages, so it goes the same way.</summary>
        public static void PostEventToFeInner(HttpParam param)
        {
            PostEventToFe(param);
        }
    }
}
