using System.Security.Cryptography;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// One step of the request pipeline: rewrites the URL, headers and body on the way out and the
    /// body on the way back, and hears of failed requests.
    /// </summary>
    public interface IHttpDecorator
    {
        string DecorateUrl(string url, string method, string oldUrl = null);

        string[][] DecorateRequestHeaders(string[][] headers, string absoluteUrl);

        string DecorateRequestBody(string url, string method, string body, ref string data, string[][] heads, PaddingMode paddingMode = PaddingMode.Zeros);

        string DecorateResponseBody(string url, string method, string[][] requestHeaders, string requestBody, string responseBody, string responseStatusCode, string[][] responseHeaders);

        void OnRequestError(string url, string method, string requestBody, string message, bool timeout, bool isConnectInternet);
    }
}
