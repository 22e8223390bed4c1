using System.IO;

namespace SuperBrowserShared.Model.Plugin
{
    // 插件缓存目录与路径检查
    public static class IoUtil
    {
        /// <summary>
        /// Reading this property creates the root folder if it is missing.
        /// </summary>
        public static string AppCachePath => SuperPathDefine.Get().DocumentRootPath();

        public static bool exists(string path)
        {
            // The check is true for a file or a folder.
            return File.Exists(path) || Directory.Exists(path);
        }
    }
}
