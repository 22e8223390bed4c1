using System;
using System.Diagnostics;

namespace SuperBrowserCommonShared
{
    /// <summary>
    /// 调试输出
    /// </summary>
    public static class Debuger
    {
        /// <summary>
        /// Debug.WriteLine calls are compiled out of builds without the DEBUG symbol.
        /// </summary>
        public static void Log(string tag, string msg)
        {
            Debug.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {tag}: {msg}");
        }
    }
}
