using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The client's folders. All lie under Root (default: BrowserData in UIHelper.TempPath), which a
    /// start or a test may point elsewhere; the browser cores lie in Data64/browser beside the exe.
    /// </summary>
    public static class SuperBrowserAppInfo
    {
        public static string Root { get; set; } = Path.Combine(UIHelper.TempPath, "BrowserData");
        public static string CoreRoot { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data64", "browser");

        /// <summary>user script file</summary>
        public static string UserScriptPath => Path.Combine(Root, "userScript.js");
        /// <summary>window log archive folder</summary>
        public static string WindowLogArchivePath => Dir("WindowLog");
        /// <summary>profiles' user data root</summary>
        public static string UserDataRoot => Dir("UserData");
        /// <summary>browser cores folder</summary>
        public static string BrowserCorePath => CoreRoot;
        public static string CrashInfoPath => Dir("Crash");
        /// <summary>the workbench pages: packaged and unpacked</summary>
        public static string WorkbenchPackagePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workbench");
        public static string WorkbenchPath => Dir("workbench");
        public static DirectoryInfo mErGrobrowseChromiumData => new DirectoryInfo(Dir("ChromiumData"));
        public static string mergeWebsqlPath => Path.Combine(Root, "websql");
        /// <summary>UserDataRoot's folders of downloads, update packages and temp files</summary>
        public static string DownloadFolderName => DirIn("download");
        public static string UpdateFolderName => DirIn("update");
        public static string TempFolderName => DirIn("temp");

        private static string Dir(string name)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        private static string DirIn(string name)
        {
            Directory.CreateDirectory(Path.Combine(UserDataRoot, name));
            return name;
        }
    }
}
