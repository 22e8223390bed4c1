using System.Runtime.InteropServices;

namespace SuperBrowserShared.Util
{
    public static class Win32
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeleteFile(string path);

        /// <summary>
        /// Drops a stale pipe name under \\.\pipe\ (Windows only; the caller catches what fails).
        /// </summary>
        public static bool UnmapFile(string path)
        {
            return DeleteFile(path);
        }
    }
}
