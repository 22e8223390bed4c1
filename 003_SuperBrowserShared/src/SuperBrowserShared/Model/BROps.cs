using System;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The browsers' local folders under UIHelper.TempPath: temp files, downloads and the browser data
    /// cache (the profiles' folders, BrowserData).
    /// </summary>
    public static class BROps
    {
        public static string TempFolder => Path.Combine(UIHelper.TempPath, "temp");

        public static string DownloadFolder => Path.Combine(UIHelper.TempPath, "download");

        public static string BrowserDataPath => Path.Combine(UIHelper.TempPath, "BrowserData");

        /// <summary>Empties the chosen folders; false when a file in them could not be deleted (in use).</summary>
        public static bool CleanLocalFolder(bool cleanTemp = true, bool cleanDownload = true, bool cleanBrowserData = false)
        {
            bool done = true;
            if (cleanTemp) done &= CleanFolder(TempFolder);
            if (cleanDownload) done &= CleanFolder(DownloadFolder);
            if (cleanBrowserData) done &= CleanFolder(BrowserDataPath);
            return done;
        }

        /// <summary>Empties the browser data cache, once more each time again() says a clear was asked for meanwhile.</summary>
        public static bool CleanLisenceAlwaysFile(Func<bool> again)
        {
            bool done;
            do
                done = CleanFolder(BrowserDataPath);
            while (again());
            return done;
        }

        /// <summary>The browser data cache's size in MB.</summary>
        public static double GetTempUsesSize()
        {
            return !Directory.Exists(BrowserDataPath) ? 0
                : Math.Round(new DirectoryInfo(BrowserDataPath).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) / 1048576.0, 2);
        }

        /// <summary>Whether the browser data cache is a usable folder (a file standing in its place isolates it).</summary>
        public static bool CheckTempFloder()
        {
            return !File.Exists(BrowserDataPath);
        }

        /// <summary>Moves what isolates the cache folder aside (".bak") and makes the folder again.</summary>
        public static bool RecoverTempFloder()
        {
            try
            {
                if (File.Exists(BrowserDataPath))
                    File.Move(BrowserDataPath, BrowserDataPath + "." + DateTime.Now.Ticks + ".bak");
                Directory.CreateDirectory(BrowserDataPath);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Info("RecoverTempFloder: " + ex.Message);
                return false;
            }
        }

        private static bool CleanFolder(string path)
        {
            if (!Directory.Exists(path))
                return true;
            bool done = true;
            foreach (FileSystemInfo entry in new DirectoryInfo(path).GetFileSystemInfos())
            {
                try
                {
                    if (entry is DirectoryInfo dir) dir.Delete(true); else entry.Delete();
                }
                catch (Exception)
                {
                    done = false;
                }
            }
            return done;
        }
    }
}
