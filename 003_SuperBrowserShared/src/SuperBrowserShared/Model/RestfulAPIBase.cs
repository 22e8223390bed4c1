using System;
using System.Net;
using System.Text;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Posts JSON to a web API under its base address; the password goes in the Authorization header.
    /// </summary>
    public class RestfulAPIBase
    {
        private readonly string baseUrl;

        public RestfulAPIBase(string baseUrl)
        {
            this.baseUrl = baseUrl;
        }

        /// <summary>
        /// The response text, or null when the base address is unset or the request fails.
        /// </summary>
        public string Post(string path, string password, string userName, string token, string json, bool encrypt)
        {
            if (string.IsNullOrEmpty(baseUrl))
            {
                return null;
            }
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    if (!string.IsNullOrEmpty(password))
                    {
                        client.Headers[HttpRequestHeader.Authorization] = password;
                    }
                    return client.UploadString(new Uri(new Uri(baseUrl), path), json);
                }
            }
            catch (WebException e)
            {
                LogUtil.E("RestfulAPIBase", path + " " + e.Message);
                return null;
            }
        }
    }
}
