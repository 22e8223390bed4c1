using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.Plugin
{
    // 插件代码所用的路径、时间与 JSON 扩展
    public static class PluginExtensions
    {
        public static bool pathEquals(this string path, string other)
        {
            // Both paths are made full and trailing separators are trimmed, then compared ignoring
            // case, so "C:\A\" equals "c:\a". GetFullPath throws on a null or empty path.
            return string.Equals(Path.GetFullPath(path).TrimEnd('/', '\\'), Path.GetFullPath(other).TrimEnd('/', '\\'), StringComparison.OrdinalIgnoreCase);
        }

        // 不带扩展名的路径（包文件 → 其目录名）
        public static string GetPath(this string path)
        {
            // "C:\p\x.zip" becomes "C:\p\x". A bare file name loses only its extension.
            return Path.Combine(Path.GetDirectoryName(path) ?? "", Path.GetFileNameWithoutExtension(path));
        }

        public static string combin(this string path, string name)
        {
            return Path.Combine(path, name);
        }

        public static long TotalMilliseconds(this DateTime time)
        {
            // Local and Unspecified times are converted to UTC first, so the result is
            // milliseconds since the Unix epoch in UTC.
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        public static string safeString(this long value)
        {
            return value.ToString();
        }

        public static bool DirIsExist(this string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        public static string ConvertToString(this JToken token)
        {
            // Strings come back without quotes. Other tokens come back as compact JSON, such as
            // {"a":1}.
            return token == null ? null : token.Type == JTokenType.String ? token.ToString() : token.ToString(Formatting.None);
        }
    }
}
