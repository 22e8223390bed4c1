using System;
using WinSuperBrowserShared.Util;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// 日志：标签 + 内容，经 LogUtils 写到程序的跟踪日志
    /// </summary>
    public class LogUtil
    {
        public static readonly LogUtil Instance = new LogUtil();

        public static string GetCurDateTime(string format = "yyyy-MM-dd HH:mm:ss.fff") { return DateTime.Now.ToString(format); }

        public static void D(string tag, string msg) { LogUtils.v(tag, msg); }

        public static void I(string tag, string msg) { LogUtils.v(tag, msg); }

        public static void E(string tag, string msg) { LogUtils.v(tag, msg); }

        public static void E(Exception e) { LogUtils.w("E", e); }

        public static void DebugWriteException(Exception e) { LogUtils.w("E", e); }

        public void Debug(string tag, string msg) { LogUtils.v(tag, msg); }

        public void Info(string tag, string msg) { LogUtils.v(tag, msg); }

        public void Error(string tag, string msg, Exception e = null) { LogUtils.v(tag, msg + (e == null ? "" : " " + e)); }

        public void Warning(string tag, string msg, Exception e = null) { Error(tag, msg, e); }
    }

    public static class LogUtilExtensions
    {
        /// <summary>
        /// Logs a non-empty text under the tag.
        /// </summary>
        public static void TestAndLog(this string msg, string tag)
        {
            if (!string.IsNullOrEmpty(msg)) LogUtils.v(tag, msg);
        }
    }
}
