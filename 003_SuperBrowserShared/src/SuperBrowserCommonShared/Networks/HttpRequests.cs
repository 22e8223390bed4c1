using System;
using System.Net;
using System.Text;

namespace SuperBrowserCommonShared.Networks
{
    public static class HttpRequests
    {
        /// <summary>
        /// Posts the JSON body and hands the reply's text to callback (a failed request's text is
        /// {"error_type":"HttpError","requestContent":…}). The browser profile (proxy) is not used here.
        /// </summary>
        public static void HttpPostRequestByBrowserProfile(string url, string body, Action<string> callback, object browserProfile)
        {
            string content;
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                try
                {
                    content = client.UploadString(url, body);
                }
                catch (WebException e)
                {
                    content = new Newtonsoft.Json.Linq.JObject { { "error_type", "HttpError" }, { "requestContent", e.Message } }.ToString();
                }
            }
            callback(content);
        }
    }
}
