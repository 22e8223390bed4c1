using System.Collections.Generic;

namespace ZalteVo
{
    /// <summary>
    /// The browser-management pages by type (a placeholder table: the code names only the hosts).
    /// </summary>
    public static class BrowserManagementConst
    {
        private static readonly Dictionary<int, string> pages = new Dictionary<int, string>
        {
            { 0, "https://app.profilehub.example/management" },
            { 1, "http://api.profilehub.example/en/management/recyclebin" },
        };

        public static bool TryGetValue(int type, out string url)
        {
            return pages.TryGetValue(type, out url);
        }
    }
}
