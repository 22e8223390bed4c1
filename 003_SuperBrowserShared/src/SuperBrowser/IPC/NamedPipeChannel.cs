/*
 * Carries JSON messages between processes over named pipes, one pipe server per process, named
 * from the process id. Run starts the server; each incoming string other than the token goes to
 * NotifyNewMsg, which finds an observer through sNameMap and then sObserverMap and hands it a
 * DataStream of headers. SendMsg wraps a message in JSON and sends it on a background task through
 * one cached NamedPipeClient per target channel. All state is static and guarded by sLockObj. Stop
 * clears the channel id, stops the server and disposes the clients, and ReStart calls Stop and
 * then Run.
 */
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
    public class NamedPipeChannel
    {
        private static readonly string TAG = "IPC.NamedPipeChannel";
        /// <summary>
        /// Set by Run and cleared by Stop; SendMsg uses it as the target channel for any tag that
        /// is not in the "__id__" form.
        /// </summary>
        private static string sChannelId;
        private static readonly object sLockObj;
        /// <summary>
        /// Two lookups, tag to name and then name to observer, so a later AddObserver with the same
        /// name replaces the observer for every tag that maps to that name.
        /// </summary>
        private static readonly Dictionary<string, string> sNameMap;
        private static readonly Dictionary<string, ICoreIPCChanneObserver> sObserverMap;
        private static NamedPipeServer sNamedPipeServer;
        /// <summary>
        /// Filled lazily by SendMsg, keyed by pipe name, and emptied by Stop.
        /// </summary>
        private static ConcurrentDictionary<string, NamedPipeClient> ipcClientDic;
        /// <summary>
        /// Given to both the server and the clients; the server's handler drops any message equal
        /// to it.
        /// </summary>
        private static readonly string OAUTH_STRING;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static NamedPipeChannel()
        {
            sLockObj = new object();
            sNameMap = new Dictionary<string, string>();
            sObserverMap = new Dictionary<string, ICoreIPCChanneObserver>();
            sNamedPipeServer = null;

            ipcClientDic = new ConcurrentDictionary<string, NamedPipeClient>();

            OAUTH_STRING = "OAUTH_SECRET_PLACEHOLDER";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReStart()
        {
            // Stop runs first so the old server and clients are released before Run replaces
            // sNamedPipeServer.
            Stop();
            Run();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetChannelId(Nullable<int> processId = null)
        {
            // The channel id is the pipe name of the process's channel (this one when processId is
            // null); null while this channel is not running.
            lock (sLockObj)
            {
                // For example, processId 1234 gives "SuperBrowser_IPC_1234". The result is null
                // whenever this process's own server is not running, even when processId names
                // another process.
                return null == sNamedPipeServer ? null : "SuperBrowser_IPC_" + (processId ?? System.Diagnostics.Process.GetCurrentProcess().Id);
            }
        }

        public static bool IsStart
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return null != sNamedPipeServer && sNamedPipeServer.isStarted;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Run()
        {
            lock (sLockObj)
            {
                // The pipe name uses the same format as GetChannelId, so GetChannelId(pid) in
                // another process produces this pipe's name.
                sNamedPipeServer = new NamedPipeServer("SuperBrowser_IPC_" + System.Diagnostics.Process.GetCurrentProcess().Id, (data, reply) =>
                {
                    // A client sends the service token first on each connection.
                    if (data != OAUTH_STRING)
                        NotifyNewMsg(data, null);
                }, OAUTH_STRING);
                sNamedPipeServer.AsyncStartPipeServer();
                // The lock is re-entrant on the same thread, and sNamedPipeServer is already set
                // here, so this returns the new id rather than null.
                sChannelId = GetChannelId();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Stop()
        {
            lock (sLockObj)
            {
                sChannelId = null;
                sNamedPipeServer?.StopPipeServer();
                sNamedPipeServer = null;
                // Clients are disposed under the lock, and the next SendMsg creates fresh ones.
                foreach (var client in ipcClientDic.Values)
                    client.Dispose();
                ipcClientDic.Clear();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AddObserver(string tag, string name, ICoreIPCChanneObserver observer)
        {
            lock (sLockObj)
            {
                sNameMap[tag] = name;
                sObserverMap[name] = observer;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RemoveObserver(string tag)
        {
            lock (sLockObj)
            {
                // Only the tag's mapping is removed, so messages for this tag are dropped, while
                // other tags mapped to the same name still reach the observer.
                sNameMap.Remove(tag);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SendMsgSelf(string action, JObject jsonData = null, Nullable<int> processId = null)
        {
            // This modifies the caller's JObject in place.
            jsonData?.Remove(SuperBrowser.IPC.Launcher.LauncherConstant.EXTRA_METHOD_EX);
            // The "__id__" tag of the channel of process processId (this one when null).
            var channelId = GetChannelId(processId);
            // Returns true once the send task is created; it does not wait for delivery.
            return (null != channelId
                && SendMsg("__" + channelId + "__", action, jsonData, Guid.NewGuid().ToString()) != null);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Task SendMsg(string targetdId, string action, JObject jsonData = null, string tag = null)
        {
            // targetdId is the observer's tag; a "__id__" tag names the channel (process) it lives
            // in, any other tag lives in this one.
            var channelId = targetdId.Length > 4 && targetdId.StartsWith("__") && targetdId.EndsWith("__") ? targetdId.Substring(2, targetdId.Length - 4) : sChannelId;
            // The message is serialized now, before the task starts.
            var msg = new JObject { ["tag"] = targetdId, ["action"] = action, ["jsonData"] = jsonData, ["tagex"] = tag }.ToString(Formatting.None);
            return Task.Factory.StartNew(() =>
            {
                // GetOrAdd may run the factory more than once under a race, but it stores only one
                // client per name.
                var client = ipcClientDic.GetOrAdd(channelId, name => new NamedPipeClient(name, OAUTH_STRING, false, 0));
                client.SendMessage(msg);
            });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void NotifyNewMsg(object data, object contentID)
        {
            // As CPDataChannel.NotifyNewMsg, from the JSON that SendMsg wrote.
            var msg = JObject.Parse((string)data);
            var from = (string)msg["tag"];
            ICoreIPCChanneObserver kObserver = null;
            lock (sLockObj)
            {
                // An unknown tag leaves kObserver null, and the message is then dropped.
                if (sNameMap.TryGetValue(from, out var name))
                    sObserverMap.TryGetValue(name, out kObserver);
            }
            var heads = new JObject()
            {
                ["Action"] = msg["action"],
            };
            if (msg["jsonData"] is JObject jsonData)
            {
                foreach (var kv in jsonData)
                {
                    // A payload key named "Action" is skipped so that it cannot override the
                    // sender's action.
                    if (kv.Key == "Action")
                    {
                        continue;
                    }
                    heads[kv.Key] = kv.Value;
                }
            }
            var dataStream = new DataStream(heads.ToString(Formatting.None));
            // Without a tag argument, SendMsg writes a JSON null, whose Type is Null, so no head
            // is set.
            if (msg["tagex"].Type == JTokenType.String)
            {
                dataStream.SetHead(SuperBrowser.IPC.Launcher.LauncherConstant.EXTRA_METHOD_EX, (string)msg["tagex"]);
            }
            // The observer is called outside the lock.
            kObserver?.OnIPCMsg(from, dataStream);
        }
    }
}
