using System;
using System.Linq;

namespace SuperBrowserCommonShared
{
    /// <summary>
    /// 启动开关：命令行中带 /FLAG、-FLAG 或 --FLAG（不区分大小写）即为打开
    /// </summary>
    public static class STATIC
    {
        public static bool T(string flag)
        {
            // Skip(1) drops the program path. TrimStart removes any mix of leading '/' and '-', so
            // "--Debug", "/debug" and "-DEBUG" all match flag "debug".
            return Environment.GetCommandLineArgs().Skip(1)
                .Any(arg => string.Equals(arg.TrimStart('/', '-'), flag, StringComparison.OrdinalIgnoreCase));
        }
    }
}
