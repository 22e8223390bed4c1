using System.IO;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Network;

namespace SuperBrowserCommonShared.Configuration
{
    /// <summary>
    /// 登录信息缓存：配置目录下的 login.cfg（JSON），自动登录时读取
    /// </summary>
    public static class LoginConfig
    {
        private static string CacheFile => Path.Combine(Global.CONFIGPATH, "login.cfg");

        public static JObject GetLoginInfo()
        {
            // A missing file gives null. A file that is not valid JSON makes JObject.Parse throw.
            return File.Exists(CacheFile) ? JObject.Parse(File.ReadAllText(CacheFile)) : null;
        }

        public static void SaveCacheLoginInfo(JObject info)
        {
            // Creates the config directory first so WriteAllText does not fail when the directory
            // is absent.
            Directory.CreateDirectory(Global.CONFIGPATH);
            File.WriteAllText(CacheFile, info.ToString());
        }
    }
}
