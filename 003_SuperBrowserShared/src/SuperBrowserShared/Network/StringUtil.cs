using System.Linq;
using System.Text.RegularExpressions;

namespace SuperBrowserShared.Network
{
    public static class StringUtil
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Folds repeated slashes of a scheme-less address ("host//a///b" to "host/a/b").
        /// </summary>
        public static string fixHttpFormat(string url)
        {
            return Regex.Replace(url, "(?<!:)/{2,}", "/");
        }

        /// <summary>
        /// Text after the first line that starts with start, up to end (to the line's end when end
        /// is empty), trimmed; "" when no line starts so.
        /// </summary>
        public static string extractString(string start, string end, string[] lines)
        {
            string line = lines.FirstOrDefault(l => l.StartsWith(start));
            if (line == null)
                return "";
            string text = line.Substring(start.Length);
            int index = end.Length > 0 ? text.IndexOf(end) : -1;
            return (index >= 0 ? text.Substring(0, index) : text).Trim();
        }

        /// <summary>
        /// path when the file is there and (unless check is false) its MD5 is hash; else null.
        /// </summary>
        public static string MD5Compare(string hash, string path, bool check = true)
        {
            if (!System.IO.File.Exists(path))
                return null;
            if (!check)
                return path;
            using (var md5 = System.Security.Cryptography.MD5.Create())
            using (var file = System.IO.File.OpenRead(path))
            {
                var fileHash = System.BitConverter.ToString(md5.ComputeHash(file)).Replace("-", "");
                return string.Equals(fileHash, hash, System.StringComparison.OrdinalIgnoreCase) ? path : null;
            }
        }
    }
}
