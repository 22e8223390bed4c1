using System.IO;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Network;

namespace SuperBrowserCommonShared.Configuration
{
    /// <summary>
    /// 运行环境：当前环境名、登录给的各网址，以及随启动传来的登录上下文
    /// </summary>
    public static class EnvironmentSettings
    {
        public class EvnType
        {
            public JObject CurrentUrlPaths { get; } = new JObject();
        }

        /// <summary>
        /// Stays "release" until something sets it.
        /// </summary>
        public static string CurrentEnvrionment { get; set; } = "release";
        public static EvnType CurrentEvnType { get; } = new EvnType();

        /// <summary>The program's windows are opened natively (WinForms), not as WPF windows.</summary>
        public static bool IsSupportNativeOpenWindow { get; set; } = true;

        /// <summary>Set when the process was started to finish a login (LaunchSourceProcessMsg holds its message).</summary>
        public static bool IsNeedAfterStartProcess { get; set; }
        public static JObject LaunchSourceProcessMsg { get; set; }
        public static JObject AfterLoginContext { get; set; }
        /// <summary>
        /// Built from Global.CONFIGPATH on each read, so it follows any change to that path.
        /// </summary>
        public static string LaunchInfoPath => Path.Combine(Global.CONFIGPATH, "launch_info.json");

        public static void InitUrlPathsWithOutLoadCompanyTenantId(string platformUrl, string forumUrl, string crmUrl, string shortUrl, bool reload)
        {
            // The lock makes the four keys one change, but readers only see them together if they
            // take the same lock.
            lock (CurrentEvnType)
            {
                // The stored keys mix styles (platformUrl next to forum_url), so read them back
                // with exactly these names.
                CurrentEvnType.CurrentUrlPaths["platformUrl"] = platformUrl;
                CurrentEvnType.CurrentUrlPaths["forum_url"] = forumUrl;
                CurrentEvnType.CurrentUrlPaths["crm_url"] = crmUrl;
                CurrentEvnType.CurrentUrlPaths["short_url"] = shortUrl;
            }
        }

        public static void InitUrlPaths(string platformUrl, string forumUrl, string crmUrl, string shortUrl, bool reload)
        {
            InitUrlPathsWithOutLoadCompanyTenantId(platformUrl, forumUrl, crmUrl, shortUrl, reload);
        }
    }
}
