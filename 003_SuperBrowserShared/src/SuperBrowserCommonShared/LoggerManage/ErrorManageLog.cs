using System;
using WinSuperBrowserShared.Util;

namespace SuperBrowserCommonShared.LoggerManage
{
    public static class ErrorManageLog
    {
        public static void ErrorLogs(Exception ex, string tag, int code)
        {
            // ex is written with ToString, so the stack trace is in the line too.
            LogUtils.v(tag, "error " + code + ": " + ex);
        }
    }
}
