using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Config;

namespace SuperBrowserCommonShared.Helpers
{
    /// <summary>
    /// ERP 服务器（配置里的 COMM 地址）：注册、登录校验（ChkLog4PC）、登出、公司配置等请求，
    /// 参数以 JSON POST 到其 /erp；登录页在其 /sblogin
    /// </summary>
    public static class ErpMasterHelper
    {
        /// <summary>ChkLog4PC 回复的 "c"：该账号已在其他设备登录（旧会话被顶下）</summary>
        public const string TYPE_ACCOUNT_LOGGED_ELSEWHERE = "2";

        public static string sErpsDomainUrl => ServerApiConfig.GetServerAPIUrl(ServerApiConfig.SERVICE_COMM);

        public static string sSbLoginUrl = "/sblogin";

        public static JObject ParseErpJsonParameter(string module, string method, string action, JObject data, bool isLogin = false)
        {
            return new JObject { { "module", module }, { "method", method }, { "action", action }, { "isLogin", isLogin }, { "data", data } };
        }

        /// <summary>
        /// Posts param (JSON text, or an object serialized to JSON) and returns the reply. The out value
        /// is the HTTP status code, except for "POST_LOGIN", a login check, where it is the reply
        /// itself: the server's session key for this login.
        /// </summary>
        public static string GetResultFromErpServer(string method, object param, out string statusCode)
        {
            string content = GetResultFromErpServer(method, param, out statusCode, out _);
            if (method == "POST_LOGIN")
                statusCode = content;
            return content;
        }

        public static string GetResultFromErpServer(string method, object param, out string statusCode, out string content)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                try
                {
                    content = client.UploadString(sErpsDomainUrl + "/erp", param as string ?? JsonConvert.SerializeObject(param));
                    statusCode = "200";
                }
                catch (WebException e) when (e.Response is HttpWebResponse response)
                {
                    content = new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd();
                    statusCode = ((int)response.StatusCode).ToString();
                }
            }
            return content;
        }
    }
}
