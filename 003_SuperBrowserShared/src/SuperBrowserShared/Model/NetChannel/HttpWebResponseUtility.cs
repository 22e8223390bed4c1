using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The election server's HTTP calls. The UriInfo given with a post names the check host the servers sit behind; the
    /// request goes to the URL itself.
    /// </summary>
    public static class HttpWebResponseUtility
    {
        public class Result
        {
            public Uri ResponseUri { get; set; }
            public string Content { get; set; }
            public HttpStatusCode StatusCode { get; set; }
        }

        /// <summary>
        /// Posts content: a Hashtable as a form, JSON as JSON, else its text. Null when no answer came.
        /// </summary>
        public static Result HttpPost(string url, UriInfo checkUri, object content, string contentType = null, int timeoutSecond = 30)
        {
            string body = content is Hashtable form ? string.Join("&", form.Keys.Cast<object>().Select(k => Uri.EscapeDataString(k + "") + "=" + Uri.EscapeDataString(form[k] + ""))) : content + "";
            contentType = contentType ?? (content is Hashtable ? "application/x-www-form-urlencoded" : content is JToken ? "application/json" : "text/plain");
            return Send(url, "POST", Encoding.UTF8.GetBytes(body), contentType, timeoutSecond);
        }

        public static Result HttpGet(string url, int timeoutSecond = 30)
        {
            return Send(url, "GET", null, null, timeoutSecond);
        }

        private static Result Send(string url, string method, byte[] body, string contentType, int timeoutSecond)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.Timeout = timeoutSecond * 1000;
                request.Proxy = null;
                if (body != null)
                {
                    request.ContentType = contentType;
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e) when (e.Response != null)
                {
                    response = (HttpWebResponse)e.Response;
                }
                using (response)
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return new Result { ResponseUri = response.ResponseUri, StatusCode = response.StatusCode, Content = reader.ReadToEnd() };
                }
            }
            catch (Exception e)
            {
                LogEx.w("HttpWebResponseUtility", url + " " + e.Message);
                return null;
            }
        }
    }
}
