/*
 * Answers application-level queries for shared code by forwarding most of them to static state
 * held elsewhere (the app exit flag, the base config path, the UI cache path, the current user
 * model and the public config) and returning fixed values for the rest. Every getter reads its
 * source again on each access and caches nothing, so callers always see the current static state.
 */
using SuperBrowserCommonShared;
using SuperBrowserCommonShared.Helpers;
using System.Runtime.CompilerServices;
using SuperBrowserShared;

namespace SuperBrowserShared.Global
{
    public class AppHander : IAppHander
    {
        static SuperBrowserShared.Modules.LogModule sLogModule;

        public bool IsAppExit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return App.IsExit;
            }
        }

        public string LogPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Path.Combine adds the folder name with the platform separator, so an AppPath of
                // X becomes X\Log on Windows.
                return System.IO.Path.Combine(BaseConfig.AppPath, "Log");
            }
        }

        public string TempLogPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        public string LogPathRoot
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        public string LocalGatewayLogPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        public string CachePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                string path = UIHelper.CachePath;
                return path;
            }
        }

        public string UserName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // This is read from the static user model on each call, so it follows logins and
                // logouts without any notification.
                return SuperBrowserShared.Model.UserModel.UserName;
            }
        }

        public string UserId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return SuperBrowserShared.Model.UserModel.UserId;
            }
        }
        public long RuningMSTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Both times are local clock values, so the result is milliseconds since the
                // process started. For example, a start at 10:00:00 and now at 10:00:02.5 give
                // 2500. The cast drops any fractional millisecond, and each call creates a new
                // Process object.
                return (long)(System.DateTime.Now - System.Diagnostics.Process.GetCurrentProcess().StartTime).TotalMilliseconds;
            }
        }
        public int DefaultDebuggingPort
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return 0;
            }
        }
        public bool IsRunWebDriver
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // This mirrors the current PublicConfig flag at the time of the call.
                return PublicConfig.IsRunWebDriver;
            }
        }
        public bool HasMultipleApp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
        }
        public string InstallBit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetClientLogPath(string userId)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NotifyPrintLog(LogInfo info)
        {
            return;
        }
    }
}
