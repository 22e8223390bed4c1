/*
 * Runs a JSON command server selected by the "/runwebdriver" command-line argument. Check stores
 * the port and transport choice in sArgs, and Run reads them, so Check must return true first. Run
 * starts one HTTP or socket channel and gives it HandMsg as the handler. Each incoming line is
 * parsed, dispatched by its "action" to the browser list, start, stop or clear-cache handlers,
 * which call the browser manager, and answered with one JSON line. Start and stop poll the manager
 * through WaitFor for up to about 30 seconds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared;
using SuperBrowserCommonShared.Helpers;
using SuperBrowserShared.Model;
using static SuperBrowserShared.Model.StarBrowseInfo;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

namespace SuperBrowserShared.Global
{
    public static class WebDriverRuntime
    {
        /// <summary>
        /// The one flag (PublicConfig's), set by App's /runwebdriver start.
        /// </summary>
        public static bool IsRunWebDriver => PublicConfig.IsRunWebDriver;
        public static bool IsShowSidb { get; private set; }
        public static bool IsCachePlugin { get; private set; } = true;
        public static bool IsReturnRecv { get; private set; }
        public static int OpenQueueSize { get; private set; }
        /// <summary>
        /// "/runwebdriver PORT [http]": keeps the port (and the HTTP choice) for Run; false without a port.
        /// </summary>
        public static bool Check(string[] args)
        {
            // The match uses StartsWith, so an argument that only begins with "/runwebdriver" also
            // counts, and the first match wins; e.g. {"/runwebdriver","9000","http"} gives i = 0
            // and sArgs = {"9000","http"}.
            int i = Array.FindIndex(args, it => it.StartsWith("/runwebdriver"));
            // The port must follow the switch and parse as an int; no range is checked. On failure
            // sArgs keeps whatever it held before.
            if (i < 0 || i + 1 >= args.Length || !int.TryParse(args[i + 1], out _)) return false;
            // An absent transport word becomes "", which Run treats as the socket channel.
            sArgs = new[] { args[i + 1], i + 2 < args.Length ? args[i + 2] : "" };
            return true;
        }

        public static void Run()
        {
            // Later calls return at once, so only one channel is ever created; the flag is set
            // before the channel starts.
            if (isRunning) return;
            isRunning = true;
            // Only the exact word "http" selects the HTTP channel; any other value, including "",
            // selects the socket channel.
            ipcChannel = sArgs[1] == "http" ? new WebDriverHttpChannel() : new WebDriverSocketChannel();
            // HandMsg receives the client that sent each message, so every reply goes back to that
            // same client.
            ipcChannel.Init(sArgs, HandMsg);
            ipcChannel.Run();
        }
        public static string encodeOutput(string data) { return null; }

        /// <summary>
        /// One JSON command a line, {"action","requestId",…}; the reply is one JSON line with statusCode (0 or a WebDriverStatus).
        /// </summary>
        private static void HandMsg(IWebDriverIPCClient client, string msg)
        {
            JObject result;
            JObject msgInfo = null;
            // A parse error is swallowed and leaves msgInfo null. JObject.Parse also throws for
            // valid JSON that is not an object, such as an array.
            try { msgInfo = JObject.Parse(msg); } catch (Exception) { }
            // This reply carries no requestId or action, because nothing could be read from the
            // message.
            if (msgInfo == null)
                result = Reply(WebDriverStatus.RecvDataDecodeFail, "bad command");
            else
            {
                try
                {
                    // A missing action gives null and falls to the default branch, whose err is
                    // "Not support:" followed by the action text.
                    switch (msgInfo["action"]?.ToString())
                    {
                        case "getBrowserList": result = GetBrowserList(); break;
                        case "startBrowser": result = StartBrowser(client, msgInfo, true); break;
                        case "stopBrowser": result = StopBrowser(msgInfo); break;
                        case "clearCache": result = ClearCache(msgInfo); break;
                        default: result = Reply(WebDriverStatus.Default, "Not support:" + msgInfo["action"]); break;
                    }
                }
                catch (Exception e)
                {
                    // Any exception thrown by a handler becomes a TaskFail reply carrying the
                    // exception message, so the client still receives an answer.
                    result = Reply(WebDriverStatus.TaskFail, e.Message);
                }
                // These two fields are copied after the switch, so every reply to a parsed command
                // echoes them, error replies included.
                result["requestId"] = msgInfo["requestId"];
                result["action"] = msgInfo["action"];
            }
            // Formatting.None keeps the reply on a single line, which the one-line-per-message
            // exchange requires.
            client.Send(result.ToString(Formatting.None));
        }

        private static JObject Reply(WebDriverStatus status, string err = null)
        {
            // statusCode is the enum's int: 0 for success, negative values near -10000 for
            // failures.
            var result = new JObject { ["statusCode"] = (int)status };
            if (err != null) result["err"] = err;
            return result;
        }

        private static bool WaitFor(Func<bool> done)
        {
            // Checks up to 300 times, 100 ms apart, which is about 30 seconds. The final call to
            // done() means a condition met during the last sleep still counts as success.
            for (int i = 0; i < 300 && !done(); i++) Thread.Sleep(100);
            return done();
        }

        private static CoreType GetParmsCoreType(object msgInfo) { return default(CoreType); }

        /// <summary>
        /// A missing duplicate means 0. A value that cannot convert to int, such as "abc", throws,
        /// and HandMsg turns that into TaskFail.
        /// </summary>
        private static int GetParmsDuplicate(object msgInfo) { return (msgInfo as JObject)?["duplicate"]?.ToObject<int>() ?? 0; }
        private static string GetParmsRunModel(object msgInfo) { return null; }
        private static JArray GetParmsPluginIdList(object msgInfo) { return null; }
        private static InjectJsSetting GetParmsInjectJsInfo(object msgInfo) { return null; }
        private static JArray GetParmsProxyTagFiterList(object msgInfo) { return null; }
        private static JArray GetParmsInternalPluginList(object msgInfo) { return null; }

        private static JObject ClearCache(object msgInfo)
        {
            string browserId = GetBrowserId(msgInfo);
            // The err text names the missing field.
            if (browserId == null) return Reply(WebDriverStatus.ParmsIncomplete, "browserId");
            // On failure, the manager's out status text becomes err.
            return BrowserManagerModel.ClearBrowserUserData(browserId, GetParmsDuplicate(msgInfo), true, out string statusCode)
                ? Reply(WebDriverStatus.Success) : Reply(WebDriverStatus.TaskFail, statusCode);
        }
        private static JObject getPluginInstalled(object msgInfo) { return null; }

        private static JObject GetBrowserList()
        {
            var list = new JArray();
            // The lock serializes concurrent list requests. Each profile becomes one entry, and
            // its debugging port is looked up by browser id plus duplicate.
            lock (sGetBrowserListLock)
                BrowserManagerModel.EachProgressProfile(it => list.Add(new JObject { ["browserId"] = it.BrowserId, ["duplicate"] = it.Duplicate, ["pid"] = it.Pid, ["debuggingPort"] = BrowserManagerModel.FindBrowserDebuggPortById(it.BrowserId, it.Duplicate) }));
            var result = Reply(WebDriverStatus.Success);
            result["browserList"] = list;
            return result;
        }
        private static void HandStoreList(object storeList, object browserList) { }

        private static void LoadProxyMap() { }
        private static void SaveProxyMap() { }

        private static string AESDecryptString(object data) { return null; }
        private static string AESEncryptString(object data) { return null; }

        private static string PackBrowserOauth(object browserId) { return null; }
        /// <summary>
        /// Returns null when msgInfo is not a JObject or has no browserId; a non-string value is
        /// returned as its text.
        /// </summary>
        private static string GetBrowserId(object msgInfo) { return (msgInfo as JObject)?["browserId"]?.ToString(); }
        private static string DecodeBrowserID(object browserOauth) { return null; }

        private static JObject StopBrowser(object msgInfo)
        {
            string browserId = GetBrowserId(msgInfo);
            if (browserId == null) return Reply(WebDriverStatus.ParmsIncomplete, "browserId");
            int duplicate = GetParmsDuplicate(msgInfo);
            // The result of the close call is not checked. Success is judged only by the profile
            // disappearing within the WaitFor window, otherwise the reply is "not closed".
            BrowserManagerModel.CloseWebBrowser(browserId, duplicate);
            return WaitFor(() => BrowserManagerModel.FindBrowserProfile(browserId, duplicate) == null) ? Reply(WebDriverStatus.Success) : Reply(WebDriverStatus.TaskFail, "not closed");
        }

        /// <summary>
        /// Opens the profile through the browser manager and waits for its process; the reply gives its debugging port.
        /// </summary>
        private static JObject StartBrowser(object client, object msgInfo, bool autoRunBrowser)
        {
            string browserId = GetBrowserId(msgInfo);
            if (browserId == null) return Reply(WebDriverStatus.ParmsIncomplete, "browserId");
            int duplicate = GetParmsDuplicate(msgInfo);
            // A missing url passes null. The cast cannot give null here, because GetBrowserId
            // already found browserId in a JObject.
            var starInfo = new StarBrowseInfo((msgInfo as JObject)["url"]?.ToString()) { UserDataPath = browserId };
            // Short-circuits, so a failed open skips the wait. The wait succeeds once the profile
            // exists with Pid > 0; a missing profile compares as false and keeps the loop polling.
            if (!BrowserManagerModel.OpenWebBrowser(browserId, REBundle.BrowserRunType, starInfo, duplicate)
                || !WaitFor(() => BrowserManagerModel.FindBrowserProfile(browserId, duplicate)?.Pid > 0))
                return Reply(WebDriverStatus.StoreOpenFail, BrowserManageProgressModel.Toasts.LastOrDefault());
            var result = Reply(WebDriverStatus.Success);
            // The port is looked up only after the process has been seen, so the reply reflects
            // the running instance.
            result["debuggingPort"] = BrowserManagerModel.FindBrowserDebuggPortById(browserId, duplicate);
            return result;
        }

        /// <summary>
        /// Numeric values sent to clients as statusCode.
        /// </summary>
        private enum WebDriverStatus
        {
            Success = 0,
            Default = -10000,
            StoreOpenFail = -10001,
            RecvDataDecodeFail = -10002,
            LoginFail = -10003,
            TaskFail = -10004,
            ParmsIncomplete = -10005,
            VersionTooLow = -10013,
        }

        private static readonly string TAG;

        private static readonly WebDriverRuntime.BrowserObserver sBrowserObserver = new WebDriverRuntime.BrowserObserver();

        private static IWebDriverIPCChannel ipcChannel;
        private static string[] sArgs;

        private static readonly ConcurrentDictionary<string, WebDriverRuntime.TaskInfo> sTaskInfoMap = new ConcurrentDictionary<string, WebDriverRuntime.TaskInfo>();

        private static readonly ConcurrentDictionary<string, JObject> sApplyAuthDic = new ConcurrentDictionary<string, JObject>();

        private static readonly Dictionary<string, string> sProxyMap = new Dictionary<string, string>();
        /// <summary>
        /// Taken only by GetBrowserList while it walks the manager's profiles.
        /// </summary>
        private static readonly object sGetBrowserListLock = new object();

        private static long sLoginTickCount = 0L;

        public static List<int> ExceptionPorts = new List<int>();
        private static bool isRunning = false;
        private static ConcurrentQueue<string> MessageQueue = new ConcurrentQueue<string>();
        private static ConcurrentDictionary<string, JObject> MessageDictionary = new ConcurrentDictionary<string, JObject>();

        private class TaskInfo
        {
            public JObject Result { get; set; }

            public ManualResetEvent Lock { get; set; }

            public bool isFinish { get; set; }
        }

        private class BrowserObserver : IBrowserObserver
        {
            public void OnOpenSucceedBrowser(IBrowserDataProvider dataProvider)
            {
            }

            public void OnOpenFailureBrowser(IBrowserDataProvider dataProvider, int state, string msg, string netstate)
            {
            }

            public void OnRunningBrowser(IBrowserDataProvider dataProvider, int mode, int progress)
            {
            }

            public void OnCloseBrowser(IBrowserDataProvider dataProvider, int state)
            {
            }

            public void OnBrowserEnvironmentFinish(IBrowserDataProvider dataProvider, string arguments, int debuggingPort)
            {
            }

            private void SetRunEnvironment(TaskInfo taskInfo, IBrowserDataProvider dataProvider)
            {
            }

            public void OnActivat(IBrowserDataProvider dataProvider)
            {
            }
        }
    }
}
