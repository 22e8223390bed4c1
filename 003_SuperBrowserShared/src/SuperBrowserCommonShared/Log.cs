using System;
using System.Diagnostics;

namespace SuperBrowserCommonShared
{
    /// <summary>
    /// 带事件编号的日志
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// 详细日志：事件编号 + 内容
        /// </summary>
        public static void v(int code, string msg)
        {
            // Trace.WriteLine stays in builds with TRACE defined, unlike Debuger.Log, which needs
            // DEBUG.
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{code}] {msg}");
        }
    }
}
