using System.IO;
using SuperBrowserShared.Model;

namespace ZalteVo.Platform
{
    /// <summary>
    /// A profile's folders: its user data is the browser manager's profile folder (BrowserData/UserData/id),
    /// its cache and session data sit beside it under BrowserData/Cache and BrowserData/Session.
    /// </summary>
    public static class PlatformUtils
    {
        public static string WebEnvironmentUserDataDir(string browserId)
        {
            return Path.Combine(SuperBrowserAppInfo.Root, "UserData", browserId);
        }

        public static string WebEnvironmentCacheDataDir(string browserId)
        {
            return Path.Combine(SuperBrowserAppInfo.Root, "Cache", browserId);
        }

        public static string WebEnvironmentSessionDataDir(string browserId)
        {
            return Path.Combine(SuperBrowserAppInfo.Root, "Session", browserId);
        }
    }
}
