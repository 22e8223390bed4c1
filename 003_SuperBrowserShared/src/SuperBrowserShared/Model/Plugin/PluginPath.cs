using System.Collections.Generic;
using System.IO;

namespace SuperBrowserShared.Model.Plugin
{
    /// <summary>
    /// The installed built-in plugins: plugin id to the path of its template file in its current version folder.
    /// </summary>
    public static class PluginPath
    {
        private static readonly Dictionary<string, string> paths = new Dictionary<string, string>();

        // 插件 id：内核前缀 + 包名（无扩展名，小写），如 SBWorkbench.zip → sbs_sbworkbench
        public static string IdOf(string zipName)
        {
            return BuiltinPluginModel.GetPrefix(SuperBrowserCommonShared.Browser.CoreType.SUPPERCORE) + Path.GetFileNameWithoutExtension(zipName).ToLower();
        }

        public static void Add(string clientShardId, string path, string zipName)
        {
            lock (paths)
                paths[IdOf(zipName)] = path;
        }

        public static Dictionary<string, string> Get()
        {
            lock (paths)
                return new Dictionary<string, string>(paths);
        }
    }
}
