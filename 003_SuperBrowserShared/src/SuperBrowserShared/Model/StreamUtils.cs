using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace SuperBrowserShared.Model
{
    public static class StreamUtils
    {
        public static void SaveToFile(string path, string text)
        {
            // Missing parent folders are created first, so writing to a new path does not fail for
            // want of its folder.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        // 文件不存在时为 null
        public static string LoadFromFile(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }
}
