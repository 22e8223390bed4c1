using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Sends an event without a browser: the same web API as ClientAPIRetTest.
    /// </summary>
    public class WorkBenchFlow
    {
        private RestfulAPIBase api;

        public void Init()
        {
            api = new RestfulAPIBase(ProductDefine.global_web_url);
        }

        public string Send(JObject jo)
        {
            return api.Post("v1/browser/event", ProductDefine.global_api_password, "", "", jo.ToString(), false);
        }
    }
}
