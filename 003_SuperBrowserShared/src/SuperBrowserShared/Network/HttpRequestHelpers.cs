/*
 * Defines the header names and cache-mode numbers that the network helpers share, plus static
 * entry points for request keys, local cache headers and requests. As shown, each value-returning
 * method returns its type's default, and Init and TestHttpModel do nothing.
 */
#pragma warning disable CS1591
using System.Security.Cryptography;
using SuperBrowserShared;
using SuperBrowserShared.Network;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;

namespace SuperBrowserShared.Network
{
    public class HttpRequestHelpers
    {
        public static bool isInit = false;

        public static void Init()
        {
        }

        public static string CreateKey(string method, string url, string postData, string[][] headers)
        {
            return default(string);
        }

        public const string LOCAL_CACHE_CONTROL = "Local-Cache-Control";

        public const string LOCAL_CACHE_AGE = "Local-Cache-AGE";

        /// <summary>
        /// This name and DATA_SOURCE are skipped by HttpSettingHelper.SetRequestHeaders, so they
        /// are never copied onto an outgoing HttpWebRequest.
        /// </summary>
        public const string FAIL_TRY_COUNT = "Fail-Try-Count";

        public const string DATA_SOURCE = "Data-Source";

        /// <summary>
        /// These are the cache modes that a Local-Cache-Control value selects among.
        /// GetLocalCacheControl returns 0, which matches NOT_CACHE.
        /// </summary>
        public const int NOT_CACHE = 0;

        public const int PRE_CACHE = 1;

        public const int FAIL_CACHE = 2;

        /// <summary>
        /// Returns 0 whatever headers hold, including null.
        /// </summary>
        public static long GetLocalCacheAge(string[][] headers)
        {
            return default(long);
        }

        public static int GetLocalCacheControl(string[][] headers)
        {
            return default(int);
        }

        /// <summary>
        /// Returns null and sets statusCode, responseHeaders and requestKey to null, whatever the
        /// arguments and decorator.
        /// </summary>
        public static string Request(string method, string url, string postData, string [][] headers, IHttpDecorator httpDecorator, out string statusCode, out string[][] responseHeaders, out string requestKey, bool notProxy = true, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            statusCode = null;
            responseHeaders = null;
            requestKey = null;
            return null;
        }

        public static bool UsedRustHttpModel = false;

        private static void TestHttpModel()
        {
        }
    }
}
#pragma warning restore CS1591
