using Newtonsoft.Json;
using System;
using WinSuperBrowserShared.Util;

namespace SuperBrowserShared.Handler
{
    /// <summary>
    /// Reports an exception to the log with its level, tag and details (as JSON).
    /// </summary>
    public static class ExceptionMgr
    {
        public static void ReportException(Exception e, LogLevel level = LogLevel.ERROR, string tag = null, bool needTip = true, object detail = null)
        {
            LogUtils.Error(tag ?? nameof(ExceptionMgr), $"[{level}] {e.Message}" + (detail == null ? "" : " " + JsonConvert.SerializeObject(detail)));
        }
    }
}
