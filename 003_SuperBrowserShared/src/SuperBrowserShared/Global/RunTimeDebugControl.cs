using System.Collections.Concurrent;
using System.Web;
using SuperBrowserCommonShared;
using SuperBrowserShared;
using SuperBrowserShared.IPC;
using SuperBrowserCommonShared.Modules;
using SuperBrowserShared.Modules;
using System.Dynamic;
using Newtonsoft.Json;
using SuperBrowserShared.Global;
using SuperBrowserCommonShared.Helpers;
using SuperBrowserShared.Helpers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Hashtable = System.Collections.Hashtable;
using SuperBrowserCommonShared.Models;
using SuperBrowserShared.Models;
using System.Runtime.CompilerServices;

namespace SuperBrowserShared.Global
{
    /// <summary>
    /// Switches a timed debug mode; sEndTime and sDebugLevel hold the mode's end time and level.
    /// </summary>
    public static class RunTimeDebugControl
    {
        private static string TAG;
        private static long sEndTime;
        private static int sDebugLevel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string AESDecryptString(object data)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string AESEncryptString(object data)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init()
        {
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StartDebug(int debugLevel)
        {
            // The requested debugLevel is not stored, so DebugLevel still reports zero afterwards.
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDebug()
        {
            // Always true regardless of whether StartDebug was called or the end time has passed.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int DebugLevel()
        {
            // Always zero, even while IsDebug reports true, so level checks see the lowest level.
            return 0;
        }
    }
}
