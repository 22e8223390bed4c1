/*
 * Hands update requests through without change: each Decorate hook returns its URL, headers or
 * body exactly as it got them, so update traffic reaches and leaves the network layer as is.
 * OnRequestError does nothing. The only choice this decorator adds is the key type the base layer
 * should use.
 */
using System.Reflection.Emit;
using Newtonsoft.Json;
using SuperBrowserShared.Network;
using System.Security;

namespace WinSuperBrowserShared.Model.Updater
{
    public class UpdateHttpDecorator : BaseHttpDecorator
    {
        private static readonly string TAG = "UpdateHttpDecorator";

        public override string DecorateRequestBody(string url, string method, 
            string body, ref string data, string[][] heads,  System.Security.Cryptography.PaddingMode paddingMode = System.Security.Cryptography.PaddingMode.Zeros)
        {
            return body;
        }

        public override string[][] DecorateRequestHeaders(string[][] headers, string absoluteUrl)
        {
            return headers;
        }

        public override string DecorateResponseBody(string url, string method, string[][] requestHeaders, string requestBody,
            string responseBody, string responseStatusCode, string[][] responseHeaders)
        {
            return responseBody;
        }

        public override string DecorateUrl(string url, string method, string oldUrl = null)
        {
          
            return url;
        }

        public override void OnRequestError(string url, string method, string requestBody, string message, bool timeout, bool isConnectInternet)
        {
            
        }

        /// <summary>
        /// Selects the ConnectConfig key type for update traffic; what that key set holds is
        /// decided by the base network layer.
        /// </summary>
        public override SuperBrowserShared.Network.SecKeyType SecKeyType()
        {
            return SuperBrowserShared.Network.SecKeyType.ConnectConfig;
        }
    }
}
