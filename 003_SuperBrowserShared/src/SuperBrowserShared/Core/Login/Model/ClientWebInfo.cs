using System.Collections.Generic;
using SuperBrowserShared.Config;

namespace SuperBrowserShared.Core.Login.Model
{
    /// <summary>
    /// 客户端的服务器地址与登录状态。推送服务器的地址取自配置 PUSH（ServerApiConfig.SERVICE_PUSH），
    /// 如 http://127.0.0.1:8709：WebSocket 在其 /push，登录接口在其 /login。
    /// </summary>
    public class ClientWebInfo
    {
        public const string WS_HOST_QUERY_KEY = "WS_HOST";
        public const string PUSH_LOGIN_QUERY_KEY = "PUSH_LOGIN";

        private static readonly ClientWebInfo instance = new ClientWebInfo();

        /// <summary>登录回复发给各隧道客户端（id → 最近的登录回复）</summary>
        public Dictionary<string, string> TunnelWhiteClients { get; } = new Dictionary<string, string>();

        public string NetControlAddress { get; private set; }

        public static ClientWebInfo GetInstance()
        {
            return instance;
        }

        public string getFor(string key)
        {
            string url = ServerApiConfig.GetServerAPIUrl(ServerApiConfig.SERVICE_PUSH);
            if (key == WS_HOST_QUERY_KEY)
                return "ws" + url.Substring(url.IndexOf(':')) + "/push";
            // Any other key gives null.
            return key == PUSH_LOGIN_QUERY_KEY ? url + "/login" : null;
        }

        public string GetCompanyId()
        {
            return SuperBrowserShared.Model.UserModel.CompanyId;
        }

        /// <summary>
        /// Whether the management side opened the software, and its values: nothing in this build does.
        /// </summary>
        public bool getOpenSoftStatus()
        {
            return false;
        }

        public string getOpenSoftStatus(string key)
        {
            return "";
        }

        public void SetNetControlAddress(string url)
        {
            NetControlAddress = url;
        }
    }
}
