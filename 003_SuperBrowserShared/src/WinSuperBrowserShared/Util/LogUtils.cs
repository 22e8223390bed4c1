using System;
using System.Diagnostics;

namespace WinSuperBrowserShared.Util
{
    /// <summary>
    /// 日志：标签 + 内容，写到程序的跟踪日志
    /// </summary>
    public static class LogUtils
    {
        public static void v(string tag, string msg)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{tag}] {msg}");
        }

        public static void w(string tag, Exception ex)
        {
            v(tag, ex.ToString());
        }

        public static void w(string msg)
        {
            v("W", msg);
        }

        public static void D<T>(string msg)
        {
            v(typeof(T).Name, msg);
        }
    }
}
