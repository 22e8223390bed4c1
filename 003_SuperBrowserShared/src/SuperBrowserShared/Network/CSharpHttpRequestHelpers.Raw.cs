using System.Net;
using System.Text;

namespace SuperBrowserShared.Network
{
    public partial class CSharpHttpRequestHelpers
    {
        /// <summary>
        /// Sends one request with HttpWebRequest and hands the answer to the decorator. An error
        /// status still returns the server's body (and tells the decorator); no answer at all throws.
        /// Nothing is cached here, so cacheType is NOT_CACHE and there is no parent cache.
        /// </summary>
        private static string RawHttpRequest(string method, string url, string postData, string[][] headers, IHttpDecorator httpDecorator,
            out string statusCode, out string[][] responseHeaders, out int cacheType, out bool existParentCache, bool notProxy)
        {
            cacheType = HttpRequestHelpers.NOT_CACHE;
            existParentCache = false;
            HttpWebRequest request = HttpSettingHelper.CreateHttpRequest(url, method, notProxy);
            HttpSettingHelper.SetRequestHeaders(request, headers);
            HttpWebResponse response;
            try
            {
                if (!method.ToUpper().Equals(CSharpHttpMethod.Get))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(postData ?? "");
                    using (var stream = request.GetRequestStream())
                        stream.Write(bytes, 0, bytes.Length);
                }
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            catch (WebException e)
            {
                httpDecorator?.OnRequestError(url, method, postData, e.Message, e.Status == WebExceptionStatus.Timeout, false);
                throw;
            }
            using (response)
            {
                statusCode = ((int)response.StatusCode).ToString();
                responseHeaders = HttpSettingHelper.GetResponseHeaders(response);
                string body = HttpSettingHelper.GetResponseBody(response);
                if (httpDecorator == null)
                    return body;
                if (statusCode != "200" && statusCode != "206")
                    httpDecorator.OnRequestError(url, method, postData, body, false, true);
                return httpDecorator.DecorateResponseBody(url, method, headers, postData, body, statusCode, responseHeaders);
            }
        }
    }
}
