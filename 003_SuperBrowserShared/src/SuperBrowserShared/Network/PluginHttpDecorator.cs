/*
 * Overrides the BaseHttpDecorator members for the URL, request headers, request and response
 * bodies, request errors and key type. As shown, each override that returns a value returns its
 * type's default, which is null for the strings and the header array. OnRequestError does nothing.
 */
using SuperBrowserShared.Network;
using System.Security.Cryptography;
using SuperBrowserShared;

namespace SuperBrowserShared.Network
{
    public class PluginHttpDecorator : BaseHttpDecorator
    {
        private static readonly string TAG = "PluginHttpDecorator";

        public override string DecorateResponseBody(string url, string method, string[][] requestHeaders, string requestBody, string responseBody, string responseStatusCode, string[][] responseHeaders)
        {
            return default(string);
        }

        /// <summary>
        /// data is passed by ref but never assigned here, so the caller's value is left as it was.
        /// </summary>
        public override string DecorateRequestBody(string url, string method, string body, ref string data, string[][] heads, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            return default(string);
        }

        public override string DecorateUrl(string url, string method, string oldUrl = null)
        {
            return default(string);
        }

        /// <summary>
        /// Returns null instead of passing the given headers back.
        /// </summary>
        public override string[][] DecorateRequestHeaders(string[][] headers, string absoluteUrl)
        {
            return default(string[][]);
        }

        public override void OnRequestError(string url, string method, string requestBody, string message, bool timeout, bool isConnectInternet)
        {
        }

        public override SecKeyType SecKeyType()
        {
            return default(SecKeyType);
        }
    }
}
