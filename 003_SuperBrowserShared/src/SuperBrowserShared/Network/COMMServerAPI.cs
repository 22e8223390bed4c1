/*
 * Sends reporting calls, namely user and store heartbeats, browsing history, security access logs
 * and VPS status, as POST requests through one shared decorator. Each public method fills a
 * LocalBathUrl template, builds a parameter dictionary, passes an empty header array through
 * NetHeaderHost.HostFmodHeader and calls HttpPost. HttpPost serializes the parameters and hands
 * them, with the static decorator, to CSharpHttpRequestHelpers. The decorator is built once in the
 * static constructor, so every call shares it, and request exceptions are logged and rethrown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace SuperBrowserShared.Network
{
    public class COMMServerAPI : BaseServerAPI
    {
        /// <summary>
        /// This field is readonly and set only by the static constructor.
        /// </summary>
        private static readonly BaseHttpDecorator httpEncipher;

        public static BaseHttpDecorator HttpEncipher
        {
            get
            {
                return httpEncipher;
            }
        }

        public static string Heartbeat(string userId, string ccompanyid, string oauthstring,
            string timestrap, out string statusCode)
        {
            string url = LocalBathUrl.LogonHeatbeat;

            // Outside the test API, the caller's userId is replaced by QuaryUserId.Id in both the
            // URL and the user_id field.
            if (!EnvPacker.isTestApi)
            {
                userId = QuaryUserId.Id;
            }
            url = url.Replace("{userid}", userId);

            IDictionary<string, object> param = new Dictionary<string, object>();
            param.Add("user_id", userId);
            param.Add("company_id", ccompanyid);
            param.Add("browser_id", DeviceInfoFetcher.Instance.getDeviceId());
            param.Add("device_id", "");
            param.Add("articles", "0-0");
            param.Add("texts", "0-0");

            string[][] requestHeaders = new string[][] { };
            requestHeaders = NetHeaderHost.HostFmodHeader(requestHeaders);
            // The status code goes back to the caller through the out parameter, and the request
            // key is discarded.
            var response = HttpPost(url, param, out statusCode, out _, notProxy: false, headers: requestHeaders);

            Logs.v($"logon.heartBeat - [response={response}]");
            return response;
        }

        public static string StoreHeartbeat(string storeId, string ip, string proxy_type, long storeStartTime)
        {
            string url = LocalBathUrl.LogonStoreHeartbeat.Replace("{storeId}", storeId);

            IDictionary<string, object> param = new Dictionary<string, object>();
            param.Add("proxy_ip", ip);
            param.Add("proxy_type", proxy_type);
            param.Add("store_id", storeId);
            param.Add("store_start_time", storeStartTime);
            // The time is in milliseconds from TimeAdjustmentUtil rather than the raw system
            // clock.
            param.Add("time", TimeAdjustmentUtil.Instance.CurrentTimeMillis());

            string statusCode;
            string[][] requestHeaders = new string[][] { };
            requestHeaders = NetHeaderHost.HostFmodHeader(requestHeaders);

            var response = HttpPost(url, param, out statusCode, out _, notProxy: false, headers: requestHeaders);
            return response;
        }

        public static string BrowsingHistory(string userId, string storeId, string proxy_ip, object uploadList)
        {
            if (!EnvPacker.isTestApi)
            {
                userId = QuaryUserId.Id;
            }
            var url = LocalBathUrl.LogonStoreHistory.Replace("{userId}", userId).Replace("{storeId}", storeId);
            var post_data = JsonConvert.SerializeObject(new
            {
                history_list = uploadList,
                proxy_ip = proxy_ip,
            });

            // The history is encrypted here with a fresh SecKey, and the token is made with
            // SPECIAL_KEY through the shared decorator.
            AESCryptoUtil.SecKey key = new AESCryptoUtil.SecKey();
            var tee = key.set(post_data);
            var token = HttpEncipher.SpecialEncryptString(tee, AESCryptoUtil.SPECIAL_KEY);
            var data = new Dictionary<string, object>();
            data["token"] = token;
            // The key field's name comes from the decorator's SecKeyName, and its value is the
            // session key TEA-encrypted with BaseServerAPI.TEA_KEY; the resulting dictionary still
            // passes through HttpPost and the decorator.
            data[HttpEncipher.SecKeyName()] = TeaCrypto.TeaHelpers.blockTEAEncryptAndEncode(key.get(), BaseServerAPI.TEA_KEY);

            string statusCode;
            string[][] requestHeaders = new string[][] { };
            requestHeaders = NetHeaderHost.HostFmodHeader(requestHeaders);

            return HttpPost(url, data, out statusCode, out _, notProxy: false, headers: requestHeaders);
        }

        public static string SecurityAccessLog(JArray logs)
        {
            var postData = JsonConvert.SerializeObject(new
            {
                record_list = logs
            });
            var url = LocalBathUrl.SecurityAccessLog;
            string statusCode;
            string[][] requestHeaders = new string[][] { };
            requestHeaders = NetHeaderHost.HostFmodHeader(requestHeaders);
            // The record list is serialized to a string first and sent as the value of body_data,
            // so the request carries JSON inside a JSON string, e.g.
            // {"body_data":"{\"record_list\":[...]}"}.
            return HttpPost(url, new Dictionary<string, object> { { "body_data", postData } }, out statusCode, out _, notProxy: false,
                headers: requestHeaders);
        }

        public static string UploadVpsStatus(string vps_id, JObject meta)
        {
            var targetUrl = LocalBathUrl.REPORT_VPS_DATA.Replace("{vps_id}", vps_id);
            var dt = new Dictionary<string, object>();
            // The same body_data wrapping is used, with the metadata serialized to a string.
            dt["body_data"] = meta.toJsonString();
            string responseStatusCode;
            string[][] requestHeaders = new string[][] { };
            requestHeaders = NetHeaderHost.HostFmodHeader(requestHeaders);
            return HttpPost(targetUrl, dt, out responseStatusCode, out _, notProxy: false,
                headers: requestHeaders);
        }

        private static string HttpGet(object url, out string statusCode, out string requestKey, bool notProxy = true, string[][] headers = null)
        {
            try
            {
                // GET sends an empty body and asks for PaddingMode.None.
                return CSharpHttpRequestHelpers.Instance.Request(CSharpHttpMethod.Get, (string)url,
                    "", headers, HttpEncipher, out statusCode, out _, out requestKey,
                    notProxy, paddingMode: PaddingMode.None);
            }
            catch (Exception e)
            {
                Logs.e(e.Message);
                throw e;
            }
        }

        private static string HttpPost(object url, IDictionary<string, object> parameters, out string statusCode, out string requestKey, bool notProxy = true, string[][] headers = null)
        {
            try
            {
                Logs.d($"will CSharpHttpRequestHelpers.Request by =>{url}");
                // POST uses the padding default of Request, unlike HttpGet.
                return CSharpHttpRequestHelpers.Instance.Request(CSharpHttpMethod.Post, (string)url,
                    JsonEnhance.stringfy(parameters), headers, HttpEncipher, out statusCode, out _, out requestKey, notProxy);
            }
            catch (Exception e)
            {
                Logs.e(e.Message);
                throw e;
            }
        }

        static COMMServerAPI()
        {
            // The decorator is given an identity URL mapping and an empty string.
            httpEncipher = new FormalHttpDecorator(oldUrl => oldUrl, "");
        }
    }
}
