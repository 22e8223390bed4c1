using System;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The group lines' log (LogUtil).
    /// </summary>
    public static class LogEx
    {
        /// <summary>
        /// Debug takes no exception argument, so d appends the exception's text to the message,
        /// while e hands the exception to LogUtil.
        /// </summary>
        public static void d(string tag, string msg, Exception e = null)
        {
            LogUtil.Instance.Debug(tag, msg + (e == null ? "" : " " + e));
        }

        public static void w(string tag, string msg)
        {
            LogUtil.Instance.Warning(tag, msg);
        }

        public static void e(string tag, string msg, Exception e = null)
        {
            LogUtil.Instance.Error(tag, msg, e);
        }
    }
}
