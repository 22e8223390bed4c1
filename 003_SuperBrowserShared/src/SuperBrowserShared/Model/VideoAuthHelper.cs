using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Config;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The browsers' video DRM module (WidevineCdm beside the exe), installed from WidevineCdm.zip beside it.
    /// </summary>
    public static class VideoAuthHelper
    {
        public static string CdmPath => Path.Combine(BaseConfig.AppPath, "WidevineCdm");

        /// <summary>
        /// Cached result: false until the background check or an install sets it.
        /// </summary>
        private static bool installed;

        public static void CheckFilesExistBackground()
        {
            // Runs off the caller's thread, so GetInitVideoAuthInfo may report false until the
            // scan ends; an empty folder counts as not installed.
            Task.Run(() => installed = Directory.Exists(CdmPath) && Directory.GetFiles(CdmPath, "*", SearchOption.AllDirectories).Length > 0);
        }

        public static JObject GetInitVideoAuthInfo()
        {
            return new JObject { { "installed", installed }, { "is_notice", Settings.GetValue("VIDEO_AUTH_NOTICE", false) } };
        }

        public static bool InstallVideoAuth()
        {
            // The package sits beside the folder, named as CdmPath plus ".zip".
            string package = CdmPath + ".zip";
            if (!File.Exists(package))
                return false;
            // Any old folder goes first, since extracting onto existing files throws.
            UnstallVideoAuth();
            ZipFile.ExtractToDirectory(package, CdmPath);
            return installed = true;
        }

        public static bool UnstallVideoAuth()
        {
            if (Directory.Exists(CdmPath))
                Directory.Delete(CdmPath, true);
            installed = false;
            return true;
        }

        public static void UpdateNotice(bool notice)
        {
            Settings.SetValue("VIDEO_AUTH_NOTICE", notice);
        }
    }
}
