using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class GlobalSetting
    {
        public static bool BrowserOpened { get; set; }
        public static bool IsShowSettingPage { get; set; }
        /// <summary>download cache limit (GB) and the files it counts</summary>
        public static long DownLoadCacheSize { get; set; } = 10;
        public static string CacheFilter { get; set; } = "*";
    }
}
