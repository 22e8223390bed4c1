using System.IO;

namespace SuperBrowserShared.Common
{
    public static class AppSetting
    {
        /// <summary>
        /// Folder of the per-browser cache files (BrowserCache), under the client's temp folder.
        /// </summary>
        public static string FrameCache => Path.Combine(UIHelper.TempPath, "FrameCache");
    }
}
