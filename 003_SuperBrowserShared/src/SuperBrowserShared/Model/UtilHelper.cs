using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class UtilHelper
    {
        // Widevine 的下载缓存目录，无则 null
        public static string GetWidevineDLCache(string path)
        {
            // Only a WidevineCdm folder directly under path counts.
            string dir = Path.Combine(path, "WidevineCdm");
            return Directory.Exists(dir) ? dir : null;
        }
    }
}
