using System;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Core.Login.Model;

namespace SuperBrowserShared.Net.Http
{
    public static class HttpHandler
    {
        /// <summary>
        /// Posts the push login (JSON) to the push server's login interface; the callback gets 0 and
        /// the reply's bytes, or -1 and the error.
        /// </summary>
        public static void execLoginInterfaceInNewProcess(HttpCallback callback, JObject data)
        {
            byte[] reply;
            try
            {
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    reply = client.UploadData(ClientWebInfo.GetInstance().getFor(ClientWebInfo.PUSH_LOGIN_QUERY_KEY), Encoding.UTF8.GetBytes(data.ToString()));
                }
            }
            catch (Exception e)
            {
                callback(-1, e.Message, null, null);
                return;
            }
            callback(0, "", reply, null);
        }

        /// <summary>
        /// A plugin save was sent through push; the plugin model that reloads the list is not in this build.
        /// </summary>
        public static void onSavePlugin(string pluginId, string version)
        {
            WinSuperBrowserShared.Util.LogUtils.v(nameof(HttpHandler), "plugin saved: " + pluginId + " " + version);
        }
    }
}
