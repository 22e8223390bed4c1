using Newtonsoft.Json.Linq;
using SuperBrowserShared.Model.EnvironmentCheck;

namespace SuperBrowserShared.Native
{
    /// <summary>
    /// 工具接口 (implemented by SuperBrowser.Model.Tools)
    /// </summary>
    public interface ITools
    {
        /// <summary>
        /// Both checks answer with a JSON object; only the proxy check takes a type.
        /// </summary>
        JObject CheckProxy(string ip, string port, string username, string pasword, string type);

        JObject CheckRDP(string ip, string port, string username, string pasword);

        DiskInfo GetDiskInfo(string diskName);

        SystemInfo GetSystemInfo();

        bool GetSystemProxyStatus();

        /// <summary>
        /// Pairs with GetSystemProxyStatus, which reports whether a system proxy is on.
        /// </summary>
        void CloseSystemProxy();
    }
}
