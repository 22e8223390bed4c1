using System;
using System.Diagnostics;

namespace WinSuperBrowserShared.Util
{
    /// <summary>
    /// 日志：标签 + 内容，写到程序的跟踪日志
    /// </summary>
    public static class LogUtils
    {
        /// <summary>
        /// Every overload ends here and writes one Trace line, such as "yyyy-MM-dd HH:mm:ss.fff
        /// [tag] msg", in local time.
        /// </summary>
        public static void v(string tag, string msg)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{tag}] {msg}");
        }

        /// <summary>
        /// ToString writes the full exception, with its stack trace and inner exceptions.
        /// </summary>
        public static void w(string tag, Exception ex)
        {
            v(tag, ex.ToString());
        }

        public static void w(string msg)
        {
            v("W", msg);
        }

        /// <summary>
        /// The tag is the type's short name, without its namespace.
        /// </summary>
        public static void D<T>(string msg)
        {
            v(typeof(T).Name, msg);
        }

        public static void Debug(string tag, string msg)
        {
            v(tag, msg);
        }

        /// <summary>
        /// The level is a prefix on the message, so the tag stays the caller's.
        /// </summary>
        public static void Warning(string tag, string msg)
        {
            v(tag, "W " + msg);
        }

        public static void Error(string tag, string msg)
        {
            v(tag, "E " + msg);
        }

        /// <summary>
        /// The entry returned keeps the same tag, so any extra lines appear under it.
        /// </summary>
        public static LogEntry Info(string tag, string msg)
        {
            v(tag, msg);
            return new LogEntry(tag);
        }

        /// <summary>
        /// 一条日志的补充信息（.Info(x => x.Url(…))）
        /// </summary>
        public class LogEntry
        {
            private readonly string tag;

            public LogEntry(string tag)
            {
                this.tag = tag;
            }

            public LogEntry Info(Action<LogEntry> more)
            {
                more(this);
                return this;
            }

            public LogEntry Url(string url)
            {
                // Each call writes its own separate line.
                v(tag, "url: " + url);
                return this;
            }
        }
    }
}
