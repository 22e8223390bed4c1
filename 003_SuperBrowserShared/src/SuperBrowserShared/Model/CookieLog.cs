using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Tagged debug/error log lines (WinSuperBrowserShared's LogUtils).
    /// </summary>
    internal static class Log
    {
        public static void Debug(string tag, string msg) => WinSuperBrowserShared.Util.LogUtils.Debug(tag, msg);

        public static void Error(string tag, string msg) => WinSuperBrowserShared.Util.LogUtils.Error(tag, msg);

        public static void e(string tag, string msg, Exception ex) => WinSuperBrowserShared.Util.LogUtils.Error(tag, msg + " " + ex);

        public static void w(string tag, string msg) => WinSuperBrowserShared.Util.LogUtils.Warning(tag, msg);
    }
}
