using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SuperBrowserCommonShared.Helpers
{
    /// <summary>
    /// File calls that don't throw: a missing file reads as null, a failed delete is false.
    /// </summary>
    public static class FileHelpers
    {
        public static string ReadAllText(string path)
        {
            // Only a missing file gives null; an existing file that can't be read still throws.
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public static string GetFileName(string path)
        {
            return string.IsNullOrEmpty(path) ? null : Path.GetFileName(new Uri(path, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(path).LocalPath : path);
        }

        public static string GetFileNameByPath(string path)
        {
            return Path.GetFileName(path);
        }

        public static bool DeleteFile(string path)
        {
            try
            {
                // A missing file inside an existing folder does not throw, so it also returns
                // true.
                File.Delete(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the folder with its content; keepRoot leaves the (then empty) folder itself.
        /// </summary>
        public static bool DeleteDirectory(string path, bool recursive = true, bool ignoreError = true, bool keepRoot = false)
        {
            try
            {
                // A folder that is already gone counts as deleted.
                if (!Directory.Exists(path))
                {
                    return true;
                }

                if (!keepRoot)
                {
                    Directory.Delete(path, recursive);
                    return true;
                }

                // With keepRoot, files go first and then subfolders, leaving the root in place;
                // with recursive false, a non-empty subfolder throws here.
                foreach (string file in Directory.GetFiles(path))
                {
                    File.Delete(file);
                }

                foreach (string dir in Directory.GetDirectories(path))
                {
                    Directory.Delete(dir, recursive);
                }

                return true;
            }
            catch (Exception) when (ignoreError)
            {
                // With ignoreError false, the exception propagates instead of giving false.
                return false;
            }
        }

        /// <summary>
        /// True when the core version written in the profile's key file is older than version.
        /// </summary>
        public static bool IsChromeExpired(string keyPath, string version)
        {
            // A file holding 90.0.1 against version 91.0 gives true; unparsable file text gives
            // false, while a missing file or an unparsable version throws.
            return Version.TryParse(File.ReadAllText(keyPath).Trim(), out Version made) && made < Version.Parse(version);
        }

        // 客户端自己建的目录（下载、更新、临时）
        public static bool IsAppCreatedDir(string name)
        {
            // The name is compared after lower-casing, so Download and TEMP match; a null name
            // throws.
            return new[] { "download", "update", "temp" }.Contains(name.ToLowerInvariant());
        }

        public static string MD5Encrypt(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                // The text is UTF-8 before hashing; the result is 32 upper-case hex characters
                // with no dashes.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }
    }
}
