using System;
using System.Net;
using System.Text;
using WinSuperBrowserShared.Util;

namespace SuperBrowserShared.Handler
{
    public static class HttpClient
    {
        /// <summary>
        /// Posts the JSON text to url; true with the answer's body, false (logged) when the request fails.
        /// </summary>
        public static bool HttpPostJson(string url, string json, out string result, WebHeaderCollection headers, IWebProxy proxy)
        {
            result = null;
            try
            {
                // WebClient raises WebException for a non-2xx answer, so those also return false.
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    if (headers != null)
                        client.Headers.Add(headers);
                    if (proxy != null)
                        client.Proxy = proxy;
                    // Set after the caller's headers, so it overrides any Content-Type passed in.
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    result = client.UploadString(url, json);
                    return true;
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and result stays null on failure.
                LogUtils.Error(nameof(HttpClient), url + ": " + e.Message);
                return false;
            }
        }
    }
}
