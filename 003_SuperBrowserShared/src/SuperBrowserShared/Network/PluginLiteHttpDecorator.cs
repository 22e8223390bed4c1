/*
 * Derives from BaseHttpDecorator and overrides its request-body and response-body hooks, which
 * here return null for any input. The private request and response hooks each return true without
 * reading their arguments. The static fields and the static GetStoresLocal overloads are shared by
 * every instance, while cache belongs to each instance. The load, save, set and restore methods
 * have empty bodies, so calling them in any order leaves all state unchanged.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace SuperBrowserShared.Network
{
    public class PluginLiteHttpDecorator : BaseHttpDecorator
    {
        static readonly string TAG = "PluginLiteHttpDecorator";
        /// <summary>
        /// Per-instance field with no initializer, so it holds null until something assigns it.
        /// </summary>
        JObject cache;
        /// <summary>
        /// Static and uninitialized, so it stays null and is shared by all instances.
        /// </summary>
        static List<string> urlCheckRequest;
        static List<string> urlCheckRespone;
        /// <summary>
        /// Created empty once when the type initializes and shared by every instance.
        /// </summary>
        static JObject lite_name_password = new JObject();
        static string keys;

        public void RestoreLocalStoreData(JContainer config)
        {
        }
        private bool LiteStoreCreateRequest(JObject data)
        {
            return true;
        }

        private bool LiteStoreCreateRespone(JObject request_data, JObject respone_data)
        {
            return true;
        }
        private bool LiteStroeCopyRequest(JObject data)
        {
            return true;
        }

        private bool LiteStroeCopyRespone(JObject request_data, JObject respone_data)
        {
            return true;
        }
        private bool LiteStoreUpdateRequest(JObject data)
        {
            return true;
        }

        private bool LiteStoreUpdateRespone(JObject request_data, JObject respone_data)
        {
            return true;
        }

        private bool LiteStoreDeleteRespone(JObject request_data, JObject respone_data)
        {
            return true;
        }

        private bool LiteStoreDetailRespone(JObject request_data, JObject respone_data)
        {
            return true;
        }
        private bool LiteStoreListRespone(JObject request_data, JObject respone_data)
        {
            return true;
        }

        private bool BatchStoreImportRequest(JObject data)
        {
            return true;
        }

        private bool BatchAddtionImportRequest(JObject data)
        {
            return true;
        }

        private bool StoreAddtionRequest(JObject data)
        {
            return true;
        }

        private bool StoreAddtionUpdateRequest(JObject data)
        {
            return true;
        }

        private bool StoreAddtionUpdateRespone(JObject request_data, JObject respone_data)
        {
            return true;
        }

        private bool StoreAddtionDeleteRespone(JObject request_data, JObject respone_data)
        {
            return true;
        }
        private bool StoreAddtionListRespone(JObject request_data, JObject respone_data)
        {
            return true;
        }

        private bool LiteStoreUploadCookieRequest(JObject data)
        {
            return true;
        }

        private bool LiteStoreUploadCookieRespone(JObject request_data, JObject respone_data)
        {
            return true;
        }

        private bool LiteStoreOnlineRespone(JObject request_data, JObject respone_data)
        {
            return true;
        }

        /// <summary>
        /// Returns null whatever the url, method, body or headers are, and leaves the ref data
        /// argument unchanged. When a caller omits paddingMode, it gets PaddingMode.Zeros.
        /// </summary>
        public override string DecorateRequestBody(string url, string method, string body, ref string data, string[][] heads, System.Security.Cryptography.PaddingMode paddingMode = System.Security.Cryptography.PaddingMode.Zeros)
        {
            return null;
        }

        /// <summary>
        /// Returns null for every combination of request and response arguments, including any
        /// status code.
        /// </summary>
        public override string DecorateResponseBody(string url, string method, string[][] requestHeaders, string requestBody, string responseBody, string responseStatusCode, string[][] responseHeaders)
        {
            return null;
        }
        static void LoadStoresLocal()
        {
        }
        static void SaveStoresLocal()
        {
        }
        /// <summary>
        /// The four GetStoresLocal overloads take either one path or an array of paths, with or
        /// without a key, and each returns null.
        /// </summary>
        public static string GetStoresLocal(string paths, string key)
        {
            return null;
        }
        public static string GetStoresLocal(string[] paths,string key)
        {
            return null;
        }
        public static JObject GetStoresLocal(string paths)
        {
            return null;
        }
        public static JObject GetStoresLocal(string[] paths)
        {
            return null;
        }
        /// <summary>
        /// When message is omitted it is null, and the body does nothing with either argument.
        /// </summary>
        private static void SetStoresLocal(object paths, List<KeyValuePair<string, string>> message=null)
        {
        }

        private static void cor(object paths, List<KeyValuePair<string, string>> message = null)
        {
        }
    }
}
