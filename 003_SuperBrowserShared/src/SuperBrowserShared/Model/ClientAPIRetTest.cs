using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Browser events to the gateway's web API.
    /// </summary>
    public static class ClientAPIRetTest
    {
        /// <summary>
        /// An event without its browser tag or name is not sent (null).
        /// </summary>
        public static JObject TestApiReqJson(JObject jo)
        {
            return jo?["event"] == null || jo["BrowserCPDataTag"] == null ? null : jo;
        }

        public static string ExcuteApi(JObject jo)
        {
            return new RestfulAPIBase(ProductDefine.global_web_url).Post("v1/browser/event", ProductDefine.global_api_password, "", "", jo.ToString(), false);
        }
    }
}
