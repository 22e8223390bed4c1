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
    }
}
