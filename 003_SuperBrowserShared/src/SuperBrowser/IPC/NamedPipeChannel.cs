using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.IPC;
using WinSuperBrowserShared;

namespace SuperBrowser.IPC
{
    /// <summary>
    /// Process-wide static channel: channel id, observers keyed by tag with their names, a pipe
    /// client pool and a stored service token.
    /// </summary>
    public class NamedPipeChannel
    {
        private static readonly string TAG = "IPC.NamedPipeChannel";
        private static string sChannelId;
        private static readonly object sLockObj;
        private static readonly Dictionary<string, string> sNameMap;
        private static readonly Dictionary<string, ICoreIPCChanneObserver> sObserverMap;
        private static NamedPipeServer sNamedPipeServer;
        private static ConcurrentDictionary<string, NamedPipeClient> ipcClientDic;
        private static readonly string OAUTH_STRING;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static NamedPipeChannel()
        {
            sLockObj = new object();
            sNameMap = new Dictionary<string, string>();
            sObserverMap = new Dictionary<string, ICoreIPCChanneObserver>();
            sNamedPipeServer = null;

            // A concurrent dictionary lets the client pool be read and updated from several
            // threads without taking sLockObj.
            ipcClientDic = new ConcurrentDictionary<string, NamedPipeClient>();

            OAUTH_STRING = "OAUTH_SECRET_PLACEHOLDER";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReStart()
        {

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetChannelId(Nullable<int> processId = null)
        {
            // Returns null for every processId, including null, so callers must handle a missing
            // channel id.
            return null;
        }

        public static bool IsStart
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Always reports started, even though Run does nothing.
                return true;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Run()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Stop()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AddObserver(string tag, string name, ICoreIPCChanneObserver observer)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RemoveObserver(string tag)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SendMsgSelf(string action, JObject jsonData = null, Nullable<int> processId = null)
        {
            // Always true whatever the action, data or processId; nothing is delivered.
            return true;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Task SendMsg(string targetdId, string action, JObject jsonData = null, string tag = null)
        {
            // Returns null rather than a Task, so callers must check for null before awaiting.
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void NotifyNewMsg(object data, object contentID)
        {
        }
    }
}
