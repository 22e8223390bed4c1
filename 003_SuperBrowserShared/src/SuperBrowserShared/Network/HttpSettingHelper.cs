/*
 * Builds HttpWebRequest objects and reads HttpWebResponse results. CreateHttpRequest sets the
 * method, timeout and decompression and may clear the proxy. SetRequestHeaders copies an array of
 * name/value pairs onto the request, and GetResponseHeaders and GetResponseBody turn a response
 * back into such an array and a string. In both directions element 0 of a pair is the header name
 * and element 1 its value.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace SuperBrowserShared.Network
{
    public static class HttpSettingHelper
    {
        static HttpSettingHelper()
        {
        }

        public static void SetTrustAllCertificatePolicy()
        {
        }

        /// <summary>
        /// Accepts a server certificate only when there are no SSL policy errors. Its signature
        /// matches RemoteCertificateValidationCallback, so it can be assigned as one.
        /// </summary>
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public static string[][] GetResponseHeaders(HttpWebResponse httpWebResponse)
        {
            // Each key yields one pair. For a repeated header, the indexer returns all of its
            // values joined into one comma-separated string.
            return httpWebResponse.Headers.AllKeys.Select(name => new[] { name, httpWebResponse.Headers[name] }).ToArray();
        }

        /// <summary>
        /// Content-Type, User-Agent and other restricted headers go through their properties; the
        /// local headers (data source, fail-try count) stay local.
        /// </summary>
        public static void SetRequestHeaders(HttpWebRequest request, string[][] headers)
        {
            // A null array is treated as empty. Each entry needs at least two elements, or
            // header[1] throws.
            foreach (var header in headers ?? new string[][] { })
            {
                if (header[0] == HttpRequestHelpers.DATA_SOURCE || header[0] == HttpRequestHelpers.FAIL_TRY_COUNT)
                    continue;
                // Restricted headers can't be set through Headers, so the name without hyphens is
                // looked up as a property: User-Agent becomes UserAgent. If no property has that
                // name, the header is dropped without error.
                if (WebHeaderCollection.IsRestricted(header[0]))
                    typeof(HttpWebRequest).GetProperty(header[0].Replace("-", ""))?.SetValue(request, header[1]);
                else
                    request.Headers[header[0]] = header[1];
            }
        }

        public static HttpWebRequest CreateHttpRequest(string url, string method, bool notProxy = true, int timeout = 15000)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            // Upper-casing lets callers pass "post" and still send "POST".
            request.Method = method.ToUpper();
            request.Timeout = timeout;
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            // SysWebProxyDisabled returns true for any url, so notProxy alone decides: true sends
            // the request direct, and false keeps the default proxy.
            if (notProxy && SysWebProxyDisabled(url))
                request.Proxy = null;
            return request;
        }

        public static bool SysWebProxyDisabled(string url)
        {
            return true;
        }

        public static string GetResponseBody(HttpWebResponse response)
        {
            // Disposing the reader also closes the response stream. Text is decoded as UTF-8
            // unless a byte-order mark says otherwise, regardless of the response charset.
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        public static Stream GetResponseStream(HttpWebResponse response)
        {
            return default(Stream);
        }
    }
}
