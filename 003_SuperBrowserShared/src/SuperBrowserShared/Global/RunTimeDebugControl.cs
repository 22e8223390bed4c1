/*
 * Keeps a debug mode that expires on its own. StartDebug records a level and an expiry in ticks 30
 * minutes ahead, and IsDebug and DebugLevel compare the current clock against that expiry, so no
 * timer is needed to switch the mode off. Until StartDebug runs, sEndTime is 0, so IsDebug is
 * false and DebugLevel returns 0.
 */
using System;
using System.Collections.Concurrent;
using System.Web;
using SuperBrowserCommonShared;
using SuperBrowserShared;
using SuperBrowserShared.IPC;
using SuperBrowserShared.Modules;
using System.Dynamic;
using Newtonsoft.Json;
using SuperBrowserShared.Global;
using SuperBrowserCommonShared.Helpers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Hashtable = System.Collections.Hashtable;
using System.Runtime.CompilerServices;

namespace SuperBrowserShared.Global
{
    public static class RunTimeDebugControl
    {
        private static string TAG;
        private static long sEndTime;
        private static int sDebugLevel;
        private const int DEBUG_MINUTES = 30;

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
            // The mode lasts DEBUG_MINUTES (a placeholder length) from now.
            sDebugLevel = debugLevel;
            // Calling this again restarts the window from now and replaces the level.
            sEndTime = DateTime.Now.AddMinutes(DEBUG_MINUTES).Ticks;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDebug()
        {
            // Ticks are 100 ns units of local time, so changing the system clock moves the
            // effective end of the mode.
            return DateTime.Now.Ticks < sEndTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int DebugLevel()
        {
            // After expiry this returns 0 even though sDebugLevel still holds the last level, so
            // callers never see a stale level.
            return IsDebug() ? sDebugLevel : 0;
        }
    }
}
