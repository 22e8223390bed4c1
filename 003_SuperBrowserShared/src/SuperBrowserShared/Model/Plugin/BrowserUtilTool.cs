using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SuperBrowserShared.Model.Plugin
{
    // 插件文件读写、MD5 与日志
    public static class BrowserUtilTool
    {
        public static void BrowserLog(string tag, string msg)
        {
            BrowserCWrapper.Instance().Log(tag, msg);
        }

        public static void BrowserLogW(string tag, string msg)
        {
            // Warnings also go out at Info level; only the "W " prefix marks them.
            BrowserCWrapper.Instance().Log(tag, "W " + msg);
        }

        public static string ComputeMD5(string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
                return string.Concat(md5.ComputeHash(stream).Select(b => b.ToString("x2")));
        }

        public static string SBReadStringFromFile(string path)
        {
            // A missing file gives null, not an empty string.
            return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : null;
        }

        public static void SBWriteStringToFile(string text, string path)
        {
            // This overwrites any existing file. Encoding.UTF8 writes a byte-order mark, which the
            // read above drops.
            File.WriteAllText(path, text, Encoding.UTF8);
        }
    }
}
