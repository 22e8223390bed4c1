using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Decorator of the vendor's own servers: zlib-packs POST bodies while EnabledZlibPostData is
    /// set, and unpacks answers that come back packed the same way.
    /// </summary>
    public class FormalHttpDecorator : BaseHttpDecorator
    {
        public FormalHttpDecorator(System.Func<string, string> getUrlFunc, string modeName) : base(getUrlFunc, modeName)
        {
        }

        public override string DecorateRequestBody(string url, string method, string body, ref string data, string[][] heads, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            return EnabledZlibPostData && method == CSharpHttpMethod.Post ? RequestEncrypt(body) : body;
        }

        public override string DecorateResponseBody(string url, string method, string[][] requestHeaders, string requestBody, string responseBody, string responseStatusCode, string[][] responseHeaders)
        {
            return Regex.IsMatch(responseBody ?? "", "bae6cb6160d6a54b\\d+$") ? ResponeDecrypt(responseBody) : responseBody;
        }
    }
}
