/*
 * Declares a socket-based implementation of IHttpRequestHelpers whose members return fixed
 * defaults. Request reports status "500" with empty response headers, a null request key and a
 * null body, the header and encoding helpers return null, and GetFailTryCount returns 0. The
 * static constructor seeds the shared tag, lock object, initialized flag and singleton field, and
 * Instance exposes that field.
 */
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO.Compression;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography;

namespace SuperBrowserShared.Network
{
    public class SocketHttpRequestHelpers : IHttpRequestHelpers
    {
        private static readonly string TAG;
        private static object mMutex;
        private static bool mInitialized;

        private static SocketHttpRequestHelpers socketHttpRequest;
        /// <summary>
        /// The private constructor means only code inside this class can create an instance, so
        /// callers go through Instance.
        /// </summary>
        private SocketHttpRequestHelpers()
        {
        }
        public static IHttpRequestHelpers Instance
        {
            get
            {
                return socketHttpRequest;
            }
        }

        private JObject ConvertHeader(string[][] headers)
        {
            return null;
        }

        class RequestInfo {
            public object Result;
            public object StatusCode;
            public object Headers;
            public int RequestCount;
        }
        public string Request(string method, string url, string postData, string[][] headers, IHttpDecorator httpDecorator, out string statusCode, out string[][] responseHeaders, out string requestKey, bool notProxy = true, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            // C# requires every out parameter to be assigned before returning, so callers always
            // receive these failure defaults rather than unassigned values.
            statusCode = "500";
            responseHeaders = new string[][] { };
            requestKey = null;
            return null;
        }
        public static string[][] GetResponseHeaders(NameValueCollection headers)
        {
            return null;
        }
        public static byte[] UnicodeToUTF8(string sendStr)
        {
            return null;
        }
        public static int GetFailTryCount(string[][] headers)
        {
            return 0;
        }
        static SocketHttpRequestHelpers()
        {
            TAG = "SocketChannel";
            mMutex = new object();
            mInitialized = false;
            socketHttpRequest = null;
        }
    }
}
