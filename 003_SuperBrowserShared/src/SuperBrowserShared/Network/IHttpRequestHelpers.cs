using System.Security.Cryptography;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Sends one request through a decorator and returns the decorated response body.
    /// </summary>
    public interface IHttpRequestHelpers
    {
        string Request(string method, string url, string postData, string[][] headers, IHttpDecorator httpDecorator, out string statusCode, out string[][] responseHeaders, out string requestKey, bool notProxy = true, PaddingMode paddingMode = PaddingMode.Zeros);
    }
}
