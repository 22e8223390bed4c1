using System;
using System.IO;

namespace SuperBrowserShared.Util
{
    public static class PathUtil
    {
        /// <summary>
        /// A file of the gateway bundle for this process's bitness (Data64\browser\worknet\x64\name).
        /// </summary>
        public static string GetCurrentDirectoryXBit(string name)
        {
            int length = IntPtr.Size * 8;
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"Data{length}", "browser", "worknet", $"x{length}", name);
        }
    }
}
