using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace SuperBrowserShared
{
    public static class HttpUtils
    {
        /// <summary>
        /// Posts data to url with the parameters added to the query. The names and values are
        /// used as given (callers encode them); characters the address encoding can't hold are
        /// percent-escaped. Tries up to tryTimes times; success is a 2xx answer.
        /// </summary>
        public static MessageResult Post(string url, byte[] data, string contentType, int tryTimes, NameValueCollection queryParams, IWebProxy proxy, UriEncodingName uriEncodingName, int timeout, bool keepAlive)
        {
            var result = new MessageResult();
            // Without an address the result is returned untouched and no attempt is made.
            if (string.IsNullOrEmpty(url))
            {
                BaseConfig.Log.Write("HttpUtils.Post: no address, nothing sent");
                return result;
            }
            var address = new StringBuilder(url);
            if (queryParams != null)
                foreach (string name in queryParams)
                    address.Append(address.ToString().Contains("?") ? "&" : "?").Append(name).Append('=').Append(queryParams[name]);
            // The enum value must name an installed code page. Otherwise GetEncoding throws here,
            // before any attempt.
            var uri = Escape(address.ToString(), Encoding.GetEncoding((int)uriEncodingName));
            // A tryTimes of 0 or less still makes one attempt. The loop stops at the first 2xx
            // answer.
            for (var i = 0; i < Math.Max(1, tryTimes) && !result.IsSuccess; i++)
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    request.ContentType = contentType;
                    request.Timeout = timeout;
                    request.KeepAlive = keepAlive;
                    if (proxy != null)
                        request.Proxy = proxy;
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(data, 0, data.Length);
                    // A non-2xx status makes GetResponse throw WebException, which is caught
                    // below, so the next attempt follows.
                    using (var response = (HttpWebResponse)request.GetResponse())
                        result.IsSuccess = (int)response.StatusCode >= 200 && (int)response.StatusCode < 300;
                }
                catch (Exception ex)
                {
                    BaseConfig.Log.WriteException(ex);
                }
            }
            return result;
        }

        private static string Escape(string text, Encoding encoding)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                // A surrogate pair is checked as one unit; i++ skips its low half.
                var s = char.IsSurrogatePair(text, i) ? text.Substring(i++, 2) : text[i].ToString();
                // A character that survives the round trip through the encoding is kept, so ASCII
                // such as '?', '&' and '=' passes unchanged. Others are percent-escaped as UTF-8,
                // e.g. '€' becomes %E2%82%AC.
                sb.Append(encoding.GetString(encoding.GetBytes(s)) == s ? s : Uri.EscapeDataString(s));
            }
            return sb.ToString();
        }
    }
}
