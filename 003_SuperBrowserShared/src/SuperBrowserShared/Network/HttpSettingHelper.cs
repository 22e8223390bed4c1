using System.IO;
using System.Net;
using SuperBrowserShared.Cache;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using SuperBrowserShared.Plugin;
using SuperBrowserShared.Plugin.KeyValueImporter;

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
        /// Matches the RemoteCertificateValidationCallback signature, so it can be assigned to
        /// ServicePointManager or to a single request.
        /// </summary>
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the server certificate only when the platform reported no policy errors; a
            // name mismatch, an untrusted root or an unavailable certificate all cause rejection.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public static string[][] GetResponseHeaders(HttpWebResponse httpWebResponse)
        {
            return default(string[][]);
        }

        public static void SetRequestHeaders(HttpWebRequest request, string[][] headers)
        {
        }

        /// <summary>
        /// The default timeout of 15000 is in milliseconds, so 15 seconds.
        /// </summary>
        public static HttpWebRequest CreateHttpRequest(string url, string method, bool notProxy = true, int timeout = 15000)
        {
            return default(HttpWebRequest);
        }

        /// <summary>
        /// Decides per URL whether the system proxy is bypassed.
        /// </summary>
        public static bool SysWebProxyDisabled(string url)
        {
            return true;
        }

        public static string GetResponseBody(HttpWebResponse response)
        {
            return default(string);
        }

        /// <summary>
        /// Returns the response stream for callers that read the body themselves.
        /// </summary>
        public static Stream GetResponseStream(HttpWebResponse response)
        {
            return default(Stream);
        }
    }
}
