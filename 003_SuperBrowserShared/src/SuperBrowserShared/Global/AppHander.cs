using SuperBrowserCommonShared;
using SuperBrowserCommonShared.Helpers;
using System.Runtime.CompilerServices;
using SuperBrowserShared;

namespace SuperBrowserShared.Global
{
    /// <summary>
    /// Supplies application paths, user identity and runtime details to shared code through
    /// IAppHander.
    /// </summary>
    public class AppHander : IAppHander
    {
        static SuperBrowserShared.Modules.LogModule sLogModule;

        public bool IsAppExit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Always reports the application as exiting, so callers that stop work on exit
                // will stop.
                return true;
            }
        }

        public string LogPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns null, so callers must check for null before combining it into a file
                // path.
                return null;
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
                // Returns null; callers must not build cache file paths from it without a check.
                string path = null;
                return path;
            }
        }

        public string UserName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns null, so code logging or comparing user identity must handle null.
                return null;
            }
        }

        public string UserId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }
        public long RuningMSTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Always zero, so elapsed-time arithmetic based on it yields no runtime.
                return 0;
            }
        }
        public int DefaultDebuggingPort
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Zero is returned, which callers must not use as a real debugging port.
                return 0;
            }
        }
        public bool IsRunWebDriver
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Always true, so web-driver paths are always taken.
                return true;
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
            // The userId argument is ignored and null is returned for every user.
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NotifyPrintLog(LogInfo info)
        {
            // Log entries passed here are dropped and no notification is raised.
            return;
        }
    }
}
