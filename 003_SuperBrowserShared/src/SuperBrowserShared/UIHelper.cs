using System;
using System.IO;
using System.Linq;

namespace SuperBrowserShared
{
    /// <summary>
    /// Folders and the command line of the running program, for the modules.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>The program's temp folder.</summary>
        public static string TempPath { get; set; } = Path.Combine(Path.GetTempPath(), "SuperBrowser");

        /// <summary>The folder of the outside helper program (cpropassist.exe) that MultipleAppModule copies.</summary>
        public static string CachePath { get; set; } = Path.Combine(BaseConfig.AppPath, "cpropassist");

#if DEBUG
        public static bool debug = true;
#else
        public static bool debug = false;
#endif

        /// <summary>The value of the program's "/name=value" argument, or null.</summary>
        public static string GetCommandLineArgument(string name)
        {
            string prefix = "/" + name + "=";
            return Environment.GetCommandLineArgs().Where(arg => arg.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Select(arg => arg.Substring(prefix.Length)).FirstOrDefault();
        }
    }
}
