using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The cache clean-up's settings: the profiles' cache folder, its limits (MB) and the age rule (days).
    /// </summary>
    public class AppSettings
    {
        public static AppSettings Settings { get; } = new AppSettings();

        public string BrowserCachePath { get; set; } = SuperBrowserAppInfo.UserDataRoot;
        public long MaxCacheUseSize { get; set; } = 0;
        public long MaxCacheSize { get; set; } = 0;
        public int AutoClearDay { get; set; } = 0;
    }
}
