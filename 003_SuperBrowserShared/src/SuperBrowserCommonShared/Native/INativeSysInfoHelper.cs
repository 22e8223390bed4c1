using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.Native
{
    /// <summary>
    /// 系统信息服务，由宿主通过 CommonNativeIMP.Init 注册 (SuperBrowser.Helper.SysInfoHelper)
    /// </summary>
    public interface INativeSysInfoHelper
    {
        bool IsDefaultBrowser();

        void SetDefaultBrowser();

        JObject AddCert();

        JArray GetMacs();

        int GetAutoStart();

        bool SetAutoStart(int type);
    }
}
