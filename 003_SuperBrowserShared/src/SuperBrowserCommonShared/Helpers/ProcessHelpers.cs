using System;
using System.Linq;

namespace SuperBrowserCommonShared.Helpers
{
    public static class ProcessHelpers
    {
        /// <summary>
        /// 主进程：命令行不带 --type=（内核子进程都带这个参数）
        /// </summary>
        public static bool IsPrimaryProcess()
        {
            return !Environment.GetCommandLineArgs().Any(arg => arg.StartsWith("--type=", StringComparison.OrdinalIgnoreCase));
        }
    }
}
