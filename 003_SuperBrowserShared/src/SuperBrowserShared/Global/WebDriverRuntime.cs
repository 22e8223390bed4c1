using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared;
using SuperBrowserCommonShared.Helpers;
using SuperBrowserCommonShared.SPIPC;
using SuperBrowserShared.Automation;
using SuperBrowserShared.Browser.DataMode;
using SuperBrowserShared.Db;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.Account;
using SuperBrowserShared.Model.StarBrowseInfo;
using SuperBrowserShared.Model.ThorProxy;
using SuperBrowserShared.SPIPC;
using SuperBrowserShared.Stat;
using SuperBrowserShared.Thorproxy;
using SuperBrowserShared.Toast;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using WPFStyleLib;

namespace SuperBrowserShared.Global
{
    public static class WebDriverRuntime
    {
        public static bool IsRunWebDriver { get; private set; }
        public static bool IsShowSidb { get; private set; }
        /// <summary>
        /// Plugin caching is the only switch here that starts on. The others start false or zero
        /// until set.
        /// </summary>
        public static bool IsCachePlugin { get; private set; } = true;
        public static bool IsReturnRecv { get; private set; }
        public static int OpenQueueSize { get; private set; }
        public static bool Check(string[] args) { return true; }

        public static void Run() { }
        public static string encodeOutput(string data) { return null; }

        private static void HandMsg(object client, object msg) { }

        private static CoreType GetParmsCoreType(object msgInfo) { return default(CoreType); }

        private static int GetParmsDuplicate(object msgInfo) { return 0; }
        private static string GetParmsRunModel(object msgInfo) { return null; }
        private static JArray GetParmsPluginIdList(object msgInfo) { return null; }
        private static InjectJsSetting GetParmsInjectJsInfo(object msgInfo) { return null; }
        private static JArray GetParmsProxyTagFiterList(object msgInfo) { return null; }
        private static JArray GetParmsInternalPluginList(object msgInfo) { return null; }

        private static JObject ClearCache(object msgInfo) { return null; }
        private static JObject getPluginInstalled(object msgInfo) { return null; }

        private static JObject GetBrowserList() { return null; }
        private static void HandStoreList(object storeList, object browserList) { }

        private static void LoadProxyMap() { }
        private static void SaveProxyMap() { }

        private static string AESDecryptString(object data) { return null; }
        private static string AESEncryptString(object data) { return null; }

        private static string PackBrowserOauth(object browserId) { return null; }
        private static string GetBrowserId(object msgInfo) { return null; }
        private static string DecodeBrowserID(object browserOauth) { return null; }

        private static JObject StopBrowser(object msgInfo) { return null; }

        private static JObject StartBrowser(object client, object msgInfo, bool autoRunBrowser) { return null; }

        /// <summary>
        /// Status codes returned in replies. Success is zero and every failure is negative,
        /// counting down from -10000, so zero alone means success.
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
            /// <summary>
            /// This value jumps to -10013 instead of following on from -10005. The other codes keep
            /// their own values, so adding a code does not renumber existing ones.
            /// </summary>
            VersionTooLow = -10013,
        }

        private static readonly string TAG;

        private static readonly WebDriverRuntime.BrowserObserver sBrowserObserver = new WebDriverRuntime.BrowserObserver();

        private static IWebDriverIPCChannel ipcChannel;

        /// <summary>
        /// Concurrent because tasks are added and completed from different threads, such as the
        /// channel handler and the browser observer callbacks.
        /// </summary>
        private static readonly ConcurrentDictionary<string, WebDriverRuntime.TaskInfo> sTaskInfoMap = new ConcurrentDictionary<string, WebDriverRuntime.TaskInfo>();

        private static readonly ConcurrentDictionary<string, JObject> sApplyAuthDic = new ConcurrentDictionary<string, JObject>();

        /// <summary>
        /// Unlike the maps above, this is a plain Dictionary. Concurrent callers must synchronise
        /// access to it themselves.
        /// </summary>
        private static readonly Dictionary<string, string> sProxyMap = new Dictionary<string, string>();
        /// <summary>
        /// A dedicated object used to serialise building the browser list.
        /// </summary>
        private static readonly object sGetBrowserListLock = new object();

        private static long sLoginTickCount = 0L;

        public static List<int> ExceptionPorts = new List<int>();
        private static bool isRunning = false;
        /// <summary>
        /// A queue and a keyed map of JObject messages, both concurrent so they can be shared
        /// across threads.
        /// </summary>
        private static ConcurrentQueue<string> MessageQueue = new ConcurrentQueue<string>();
        private static ConcurrentDictionary<string, JObject> MessageDictionary = new ConcurrentDictionary<string, JObject>();

        /// <summary>
        /// Holds the state of one pending command. The result is filled in, the event is set, and
        /// isFinish records that the task has ended.
        /// </summary>
        private class TaskInfo
        {
            public JObject Result { get; set; }

            /// <summary>
            /// ManualResetEvent stays signalled once set, so any number of waiters wake up,
            /// including any that start waiting after the set.
            /// </summary>
            public ManualResetEvent Lock { get; set; }

            public bool isFinish { get; set; }
        }

        /// <summary>
        /// Receives browser lifecycle callbacks (open succeeded, open failed, running progress,
        /// close, environment ready, activation) for profiles started through this runtime.
        /// </summary>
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

            /// <summary>
            /// Gives the launch arguments and the debugging port once the browser environment is
            /// prepared.
            /// </summary>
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
