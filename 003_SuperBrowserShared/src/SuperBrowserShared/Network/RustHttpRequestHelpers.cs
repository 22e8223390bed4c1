/*
 * Sends HTTP requests through a message function held in a delegate field and turns the pointer it
 * returns into a managed string with MarshalNativeToManaged. SimpleRequest packs the body and
 * optional headers, then passes them on with the AES-128-GCM key type and a flag for URLs that
 * contain "uspecial". Request files each call in a static map under a key built from the URL's MD5
 * and the current tick count, so the call's state can be looked up later by the key it returns.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Runtime.CompilerServices;
using SuperBrowserShared.Network;


namespace SuperBrowserShared.Network
{
    public partial class RustHttpRequestHelpers: IHttpRequestHelpers
    {
        private static readonly string TAG = "RustHttpRequest";
        private static object mMutex = new object();
        private static bool mInitialized = false;
        private static RustHttpRequestHelpers rustHttpRequest = null;
        /// <summary>
        /// Static map from the requestKey that Request hands out to that request's RequestInfo,
        /// shared by every caller in the process.
        /// </summary>
        private static readonly Dictionary<string, RequestInfo> lockMap = new Dictionary<string, RequestInfo>();
        private get_messageFun get_message;
        private releaseFun release;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private RustHttpRequestHelpers() {
        }

        public static IHttpRequestHelpers Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IntPtr GetType(string method)
        {
            return IntPtr.Zero;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IntPtr GetModel(string postData, string method, string url, SecKeyType type)
        {
            return IntPtr.Zero;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsUspecial(string postData)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object MarshalNativeToManaged(IntPtr pNativeData)
        {
            return null;
        }

        /// <summary>
        /// 简单接口请求
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SimpleRequest(string method, string url, out int httpCode, string data = "", string[][] headers = null)
        {
            object[] messageData = null;
            // When headers is null, the second slot stays null and is passed to getJsonString
            // unchanged.
            if (headers == null)
            {
                messageData = new object[] {
                    data, null
                };
            }
            else {
                messageData = new object[] {
                    data, headers
                };
            }
            // httpCode is set to 200 before the call and is not changed by its result.
            httpCode = 200;
            // String.Contains is an ordinal, case-sensitive substring test over the whole URL, so
            // "uspecial" anywhere in it, even in the query string, sets the flag.
            return (string)MarshalNativeToManaged(rustHttpRequest.get_message((string)messageData[0], method, url, SecKeyType.aes128GCM, url.Contains("uspecial"), getJsonString((string[][])messageData[1])));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private JObject ConvertHeader(string[][] headers)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Request(string method, string url, string postData, string[][] headers, IHttpDecorator httpDecorator, out string statusCode, out string[][] responseHeaders, out string requestKey, bool notProxy = true, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            // The key is the URL's MD5 text followed by the tick count. Two calls for the same URL
            // within one tick produce the same key, and lockMap.Add then throws ArgumentException.
            string md5Key = XcloudUtils.md5(url).ToString() + Environment.TickCount.ToString();
            requestKey = md5Key;
            statusCode = null;
            responseHeaders = null;
            // Each new entry starts with no Result and a RequestCount of 1.
            RequestInfo info = new RequestInfo();
            info.Result = null;
            info.RequestCount = 1;
            lockMap.Add(md5Key, info);
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] UnicodeToUTF8(string sendStr)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetFailTryCount(string[][] headers)
        {
            return 0;
        }

        /// <summary>
        /// Per-request record stored in lockMap. Its fields are typed object, so any result, status
        /// or header shape fits.
        /// </summary>
        private class RequestInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public RequestInfo() {
            }

            public object Result;
            public object StatusCode;
            public object Headers;
            public int RequestCount;
        }
    }
}
