/*
 * Sends HTTP requests through one shared instance and merges matching concurrent requests so that
 * calls with the same key can reuse one stored result. Request strips the scheme and reads two
 * numeric control headers. It lets an optional decorator rewrite URL, body and headers, folds GET
 * bodies into the query string, and builds a text key from those parts. A static map, locked on
 * itself, holds per-key entries whose lock object makes HandRequest calls run one at a time;
 * HandRequest performs the raw call and notifies on success. Request then copies a stored result
 * or records its own, and stamps the control values onto success headers when the body came from a
 * parent cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using System.Web.Security;
using System.Security.Cryptography;

namespace SuperBrowserShared.Network
{
    public partial class CSharpHttpRequestHelpers : IHttpRequestHelpers
    {
        /// <summary>
        /// Tag passed to every log call in this class.
        /// </summary>
        private static readonly string TAG = "CSharpHttpRequestHelpers";

        /// <summary>
        /// Shared by every caller in the process; all reads and writes happen inside lock(lockMap).
        /// Keys are the numeric request key, final URL and body joined as text.
        /// </summary>
        private static readonly Dictionary<string, RequestInfo> lockMap = new Dictionary<string, RequestInfo>();

        /// <summary>
        /// Guards the lazy creation in Instance.
        /// </summary>
        private static object mMutex = new object();

        private static bool mInitialized;

        private static CSharpHttpRequestHelpers charpHttpRequest = null;

        /// <summary>
        /// Returns the integer value of the first header whose name matches the data-source header,
        /// or DATA_SOURCE_UNSET when headers is null or has no match. Each entry is read as a
        /// name/value pair, so a non-numeric value or an entry shorter than two items throws.
        /// </summary>
        public static int GetDataSource(string[][] headers)
        {
            if (headers == null)
                return NetDataSource.DATA_SOURCE_UNSET;
            var length = headers.Length;
            for (int i = 0; i < length; i++)
            {
                var header = headers[i];
                if (header[0] != NetHeaderParam.HEADER_HTTP_DATASOURCE)
                    continue;
                return int.Parse(header[1]);
            }
            return NetDataSource.DATA_SOURCE_UNSET;
        }

        /// <summary>
        /// Same scan as GetDataSource but for the fail-try header; returns 0 when the header is
        /// absent or headers is null.
        /// </summary>
        public static int GetFailTryCount(string[][] headers)
        {
            if (headers == null)
                return 0;
            var length = headers.Length;
            for (int i = 0; i < length; i++)
            {
                var header = headers[i];
                if (header[0] != NetHeaderParam.HEADER_HTTP_FAIL_TRY_DECREASE_COUNT)
                    continue;
                return int.Parse(header[1]);
            }
            return 0;
        }

        public static IHttpRequestHelpers Instance
        {
            get
            {
                // The instance and the flag are set under the mutex, so concurrent first calls
                // build only one instance.
                lock (mMutex)
                {
                    if (!mInitialized)
                    {
                        charpHttpRequest = new CSharpHttpRequestHelpers();
                        mInitialized = true;
                    }
                }
                return charpHttpRequest;
            }
        }

        /// <summary>
        /// Returns the response body and fills statusCode and responseHeaders; requestKey is a
        /// fresh GUID per call. A url not starting with "http" skips all work and returns an empty
        /// string with an empty status code.
        /// </summary>
        public string Request(string method,
                            string url,
                            string postData,
                            string[][] headers,
                            IHttpDecorator httpDecorator,
                            out string statusCode,
                            out string[][] responseHeaders,
                            out string requestKey,
                            bool notProxy = true,
                            PaddingMode paddingMode = PaddingMode.Zeros)
        {
            string result = string.Empty;
            statusCode = string.Empty;
            responseHeaders = null;
            requestKey = Guid.NewGuid().ToString();
            Logs.v(TAG, "httpRequest method:" + method + ", url:" + url + ", headers:" + headers +
                "\n  postData:" + postData + ", httpDecorator:" + httpDecorator?.GetType().Name);
            string absoluteUrl = url;
            if (url.StartsWith("http"))
            {
                string scheme = url.Substring(0, url.IndexOf("://") + 3);
                url = url.Substring(scheme.Length);
                int dataSource = GetDataSource(headers);
                int failTryDecreaseCount = GetFailTryCount(headers);
                Logs.v(TAG, "httpRequest method:" + method + ", url:" + url + ", headers:" + headers + ", dataSource:" + dataSource +
                    ", failTryCount:" + failTryDecreaseCount + "\n  postData:" + postData + ", httpDecorator:" + httpDecorator?.GetType().Name);

                if (httpDecorator != null)
                {
                    // DecorateUrl runs both before and after the body decoration, since
                    // DecorateRequestBody may also change url through its ref argument.
                    url = httpDecorator.DecorateUrl(url, method);
                    postData = httpDecorator.DecorateRequestBody(url, method, postData, ref url, headers, paddingMode);
                    url = httpDecorator.DecorateUrl(url, method);
                    headers = httpDecorator.DecorateRequestHeaders(headers, url);
                }

                Dictionary<string, object> param = null;
                // For GET, postData must be a JSON object, and its entries become query
                // parameters. param stays null for other methods and is read only inside GET
                // branches.
                if (method.ToUpper().Equals("GET"))
                    param = JsonEx.parse<Dictionary<string, object>>(postData);
                if (url.IndexOf("?") == -1)
                {
                    int g = 0;
                    var sb = new StringBuilder(scheme + url + "?");
                    if (method.ToUpper().Equals("GET"))
                    {
                        foreach (var item in param)
                        {
                            if (g > 0)
                                sb.Append("&");
                            sb.Append(item.Key + "=" + item.Value);
                            ++g;
                        }
                    }
                    url = sb.ToString();
                }
                else
                {
                    var sb = new StringBuilder(scheme + url);
                    if (method.ToUpper().Equals("GET"))
                    {
                        foreach (var item in param)
                        {
                            sb.Append("&").Append(item.Key).Append("=").Append(item.Value);
                        }
                    }
                    url = sb.ToString();
                }
                Logs.v(TAG, "url:" + url);
                // Combines both header values into one number, e.g. data source 2 and fail count 1
                // give 12. The map key is this number followed by url and postData.
                var key = dataSource + failTryDecreaseCount * 10;
                var requestLock = new object();
                lock (lockMap)
                {
                    RequestInfo requestInfo;
                    // If a matching entry exists, this call joins it: it raises the join count and
                    // reuses that entry's lock object, so HandRequest waits on the same lock as
                    // the earlier call. Otherwise the call gets its own lock object.
                    if (lockMap.TryGetValue(key + url + postData, out requestInfo))
                    {
                        requestInfo.RequestCount++;
                        requestLock = requestInfo.originalResult;
                    }
                    else
                    {
                        requestLock = new object();
                    }
                }

                // Returns false when RawHttpRequest reported a parent cache hit; that value
                // decides the header stamping below.
                bool isConnectInternet = HandRequest(requestLock, key, method, url, absoluteUrl, postData, headers, httpDecorator, 0, out result, out statusCode, out responseHeaders, notProxy);
                if (requestLock != null)
                {
                    // Holding requestLock here keeps the result bookkeeping for one lock object in
                    // step with the HandRequest calls on it.
                    lock (requestLock)
                    {
                        RequestInfo requestInfo;
                        bool cached;
                        lock (lockMap)
                        {
                            cached = lockMap.TryGetValue(key + url + postData, out requestInfo);
                        }
                        // An entry owned by another lock object means another call stored a result
                        // for this key in the meantime. This call takes that result instead of its
                        // own and drops one join, removing the entry when the count reaches zero.
                        if (cached && requestInfo.originalResult != requestLock)
                        {
                            Logs.v(TAG, "执行缓存:" + url);
                            statusCode = (string)requestInfo.StatusCode;
                            responseHeaders = (string[][])requestInfo.Headers;
                            result = (string)requestInfo.Result;
                            lock (lockMap)
                            {
                                requestInfo.RequestCount--;
                                if (requestInfo.RequestCount <= 0)
                                {
                                    requestInfo.RequestCount = 0;
                                    lockMap.Remove(key + url + postData);
                                }
                            }
                        }
                        // Reached when no entry was found or the entry shares this call's lock.
                        // Under the map lock, an entry from another lock only loses one join.
                        // Otherwise this call's result is stored as a new entry with a count of
                        // zero, replacing any entry on the same lock.
                        if (requestInfo == null || requestInfo.originalResult == requestLock)
                        {
                            lock (lockMap)
                            {

                                if (lockMap.TryGetValue(key + url + postData, out requestInfo)
                                    && requestInfo.originalResult != requestLock)
                                {
                                    requestInfo.RequestCount--;
                                    if (requestInfo.RequestCount <= 0)
                                    {
                                        requestInfo.RequestCount = 0;
                                        lockMap.Remove(key + url + postData);
                                    }
                                }
                                else
                                {
                                    requestInfo = new RequestInfo();
                                    requestInfo.originalResult = requestLock;
                                    requestInfo.Result = result;
                                    requestInfo.StatusCode = statusCode;
                                    requestInfo.Headers = responseHeaders;
                                    requestInfo.RequestCount = 0;
                                    lockMap[key + url + postData] = requestInfo;
                                }

                                // While LocalBathUrl contains this path, an entry with no
                                // outstanding joins is removed at once, so its result is not kept
                                // for later calls.
                                if (LocalBathUrl.isContains("push/ad/recall_banner") && requestInfo.RequestCount <= 0)
                                {
                                    requestInfo.RequestCount = 0;
                                    lockMap.Remove(key + url + postData);
                                }
                            }
                        }
                    }
                }
                // 200 and 206 are the only statuses treated as success. When the body came from a
                // parent cache, the data-source and fail-try values are written into the response
                // headers, which are first created empty if missing.
                if (statusCode.Equals("200") || statusCode.Equals("206"))
                {
                    if (!isConnectInternet)
                    {
                        if (responseHeaders == null)
                        {
                            responseHeaders = new string[][] { };
                        }
                        NetHeaderParam.setDatasource(responseHeaders, dataSource);
                        NetHeaderParam.setFailTry(responseHeaders, failTryDecreaseCount);
                        Logs.v(TAG, "\nresult:" + HttpUtility.UrlDecode(result));
                    }
                    return result;
                }

            }
            return result;
        }

        /// <summary>
        /// Runs RawHttpRequest while holding requestLock, so calls sharing the lock run one at a
        /// time. Any exception becomes status "504" with a JSON error body. The incoming cacheType
        /// is replaced by RawHttpRequest's out value. Returns true when there was no parent cache
        /// hit, and also when requestLock is null, in which case nothing is sent.
        /// </summary>
        private static bool HandRequest(object requestLock, object key, object method, object url, object absoluteUrl, object postData, object headers,
            object httpDecorator, int cacheType, out string result, out string statusCode, out string[][] responseHeaders, bool notProxy = true)
        {
            result = null;
            statusCode = "";
            responseHeaders = null;
            if (requestLock != null)
            {
                lock (requestLock)
                {
                    bool existParentCache = false;
                    try
                    {
                        result = CSharpHttpRequestHelpers.RawHttpRequest((string)method, (string)url, (string)postData, (string[][])headers,
                            (IHttpDecorator)httpDecorator, out statusCode, out responseHeaders, out cacheType, out existParentCache, notProxy);
                    }
                    catch (Exception)
                    {
                        statusCode = "504";
                        result = "{\"code\":\"504\",\"msg\":\"Internal connect error\"}";
                    }

                    if (Convert.ToString(statusCode).Equals("200")
                        || Convert.ToString(statusCode).Equals("206"))
                    {
                        // Notifier runs only for successful responses not served by a parent
                        // cache, using the URL exactly as Request received it.
                        if (!existParentCache) Notifier.notify((IHttpDecorator)httpDecorator, (string)method, (string)absoluteUrl, (string)postData);
                    }
                    return !existParentCache;
                }
            }
            return true;
        }

        /// <summary>
        /// Map entry for one request key. originalResult holds the lock object of the call that
        /// stored the entry, which tells the storing call apart from others. Result, StatusCode and
        /// Headers keep that call's output as object and are cast back when read. RequestCount
        /// counts joined calls not yet released.
        /// </summary>
        private class RequestInfo
        {
            public object originalResult;
            public object Result;
            public object StatusCode;
            public object Headers;
            public int RequestCount;
        }
    }
}
