using System;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Model;

namespace SuperBrowserShared.Net.Http
{
    /// <summary>
    /// HTTP calls made for the signed-in user.
    /// </summary>
    public class HttpClientSSO
    {
        private static readonly HttpClientSSO instance = new HttpClientSSO();

        public static HttpClientSSO GetInstance()
        {
            return instance;
        }

        public string GetUserId()
        {
            return UserModel.UserId;
        }

        /// <summary>
        /// Posts data as JSON to url; the callback gets 0 and the reply (a JObject when it is JSON), or -1 and the error.
        /// </summary>
        public void postRequest(string url, JObject data, HttpCallback callback)
        {
            string reply;
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    reply = client.UploadString(url, data.ToString());
                }
            }
            catch (Exception e)
            {
                callback(-1, e.Message, null, null);
                return;
            }
            callback(0, "", (object)Json.HttpResultConvert.ParseJObject(reply) ?? reply, null);
        }

        /// <summary>
        /// The net-control (terminal kill) state changed.
        /// </summary>
        public void OnNetkillStateChange(bool enabled, bool killNow, bool notify)
        {
            WinSuperBrowserShared.Util.LogUtils.v(nameof(HttpClientSSO), $"net control: {enabled} {killNow} {notify}");
        }
    }
}
