using Newtonsoft.Json.Linq;
using SuperBrowserShared.Modules;

namespace ZalteVo
{
    /// <summary>
    /// Calls a page's JS function by name with its arguments, through the host's callbacks (JsbHttpUtil.Page).
    /// </summary>
    public static class NativeMethodInvoker
    {
        public static void NotifyJavascript(string name, params string[] args)
        {
            JsbHttpUtil.Page?.CallJSCallback(name, new JObject { { "args", new JArray(args) } }, null);
        }
    }
}
