/*
 * Hosts the startup and shutdown lifecycle of the program for an outside host, which is expected
 * to call OnStartup once and OnExit once. OnStartup reads the command-line switches, runs OnCreate
 * to set the language, record a usage session, wire logging and fire the create callback, and then
 * reports the machine id on a separate thread. ExitApplication only asks Windows Forms to exit and
 * sets flags. OnExit then runs the registered exit callbacks, closes the usage session and
 * restarts the program if a restart was requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Web;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Management;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared
{
    public class App
    {
        public static bool IsExit { get; private set; }

        /// <summary>
        /// The dispatcher of the thread that ran OnStartup (the main UI thread).
        /// </summary>
        public static Dispatcher MainUiDispatcher { get; private set; }

        /// <summary>
        /// The id of this program's process.
        /// </summary>
        public static int AppStartProcessId()
        {
            return System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        private static readonly string TAG = "IndexWindow.AddTask";

        private static bool mIsRestartApp;

        /// <summary>
        /// Static, so a second App instance replaces the create callback of the first, while exit
        /// callbacks from every instance pile up in OnExitCallbacks.
        /// </summary>
        private static Action<bool> OnCreateCallback;
        private static List<Action> OnExitCallbacks = new List<Action>();

        private static string channelId;
        public static string ChannelId
        {
            get
            {
                // Only a non-null result is cached; when the ChannelId node is missing the
                // property returns null and reads App.xml again on the next call.
                if (channelId != null)
                    return channelId;
                string path = BaseConfig.AppPath + @"..\App.xml";
                var node = GXmlHelper.GetSingleNode(path, App.AppGuid + "/ChannelId");
                if (node != null)
                    channelId = node.InnerText.Trim();
                return channelId;
            }
        }
        public static string AppGuid
        {
            get
            {
                return "48501226-22D6-41E0-8265-22D97F09CF46";
            }
        }

        public static void AddExitCallBack(Action action)
        {
            OnExitCallbacks.Add(action);
        }

        private static bool mIsRunWebDriver = false;

        public App(Action<bool> onCreateCallback, Action onExitCallback)
        {
            OnCreateCallback = onCreateCallback;
            OnExitCallbacks.Add(onExitCallback);
        }

        private void UploadUUID()
        {
            // Runs on a new thread that is not marked as background, so the process can stay alive
            // until the upload attempt ends.
            new Thread(() =>
            {
                string uuid = BaseConfig.UUId;
                string key = UgString.Reverse(UgAssembly.Base64Decoder(new byte[] { /* key placeholder */ }));
                // The upload is skipped once it has succeeded, but the key above is still built on
                // every call.
                if (!BaseConfig.IsUploadedUUId)
                {
                    var param = new NameValueCollection();
                    param[HttpUtility.UrlEncode("uid")] = HttpUtility.UrlEncode(uuid);
                    // appmark is the current time in milliseconds, so each attempt sends a
                    // different query value.
                    param[HttpUtility.UrlEncode("appmark")] = HttpUtility.UrlEncode(UgAssembly.GetTimeStampByMilliseconds().ToString());
                    param[HttpUtility.UrlEncode("appcerhash")] = HttpUtility.UrlEncode(UgString.GetMd5HashFromBytes(key));

                    var url = UgString.Reverse(UgAssembly.Base64Decoder(new byte[] { 0xBA, 0xE9, 0x9F, 0xC4, 0x81, 0xD0, 0xBA, 0xD0, 0xA0, 0xA9, 0xA9, 0xD0, 0xBA, 0x9D, 0xC4, 0x8D, 0x9D, 0x9A, 0xC3, 0x8F, 0xD1, 0x8C, 0x9F, 0xD0, 0x8F, 0xA9, 0x9D, 0xC3, 0x9F, 0x9C, 0x9A, 0x9A, 0xD1, 0xA4, 0xC4, 0x9C, 0xC4, 0x91, 0x9B, 0x9A, 0x92, 0xD1, 0x8D, 0x9E, 0xC4, 0x8A, 0x9F, 0xBC, 0xC4, 0x9D, 0x8A }));
                    var jo = new JObject();
                    jo["uId"] = uuid;
                    jo["mark"] = BaseConfig.UUIdMark;
                    jo["certificateHash"] = UgString.GetMd5HashFromBytes(key);
                    jo["key"] = AutoEscape.GetEncodingText(UgAssembly.Encoding, key);
                    // The JSON body is turned into text with AutoEscape and then into bytes with
                    // the encoding named by BaseConfig.UriEncodingName before posting.
                    var responseBytes = System.Text.Encoding.GetEncoding(BaseConfig.UriEncodingName).GetBytes(AutoEscape.GetEncodingText(UgAssembly.Encoding, jo.ToString()));
                    // The flag is set only when the post returns a MessageResult that reports
                    // success, so a failed or non-MessageResult reply leads to a retry at the next
                    // startup.
                    if ((HttpUtils.Post(url, responseBytes, "application/Octet-stream", 1, param, null, UriEncodingName.AnsiX3_41968, 2000000, false) is MessageResult res)
                        && (res.IsSuccess))
                        BaseConfig.IsUploadedUUId = true;
                }
            }).Start();
        }

        public void OnStartup(string[] args)
        {
            var isRunWebDriver = false;
            var isOpenWorkbench = false;
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so OnStartup must run on
            // the UI thread for MainUiDispatcher to be that thread's dispatcher.
            MainUiDispatcher = Dispatcher.CurrentDispatcher;
            // Hooked before OnCreate so that an unhandled exception during initialization still
            // reaches the crash dump handler.
            AppDomain.CurrentDomain.UnhandledException += HandDomainUnhandledException;
            if (args.Length > 0)
                foreach (var item in args)
                {
                    // Switches are matched by prefix, so "/runwebdriverX" also turns on web driver
                    // mode; any other argument is ignored.
                    if (item.StartsWith("/runwebdriver"))
                    {
                        mIsRunWebDriver = isRunWebDriver = true;
                    }
                    else if (item.StartsWith("/openworkbench"))
                        isOpenWorkbench = true;
                }
            OnCreate(isRunWebDriver, isOpenWorkbench);

            UploadUUID();
        }

        public void OnExit()
        {
            // Callbacks run in registration order, and clearing the list afterwards keeps a second
            // OnExit call from running them again.
            foreach (var item in OnExitCallbacks)
                item();
            OnExitCallbacks.Clear();
            CrashDumpHelper.resume();
            // Setting the logout time marks the current usage session as ended.
            BaseConfig.CurComputerUseTime.LogoutTime = DateTime.Now;
            // mIsRestartApp is set only by ExitApplication(true), so the restart happens here
            // after all shutdown work is done.
            if (mIsRestartApp)
                RestartApp();
        }

        private void OnCreate(bool isRunWebDriver, bool isOpenWorkbench)
        {
            // An explicitly chosen language is kept, and the UI culture is used only when none is
            // set.
            if (BaseConfig.CurrentTextEnum == TextEnum.None)
                BaseConfig.CurrentTextEnum = LanguageHelper.GetCurrentUICulture();
            BaseConfig.ComputerUseTime.AddItem(new ComputerUseTimeItem()
            {
                LoginTime = DateTime.Now,
                RunTime = TimeSpan.FromSeconds(0),
                LogoutTime = DateTime.MinValue,
                CurrentStaus = ComputerUseTimeItem.Status.InUse
            });
            // The session just added is taken by the last index, GetCount() - 1, and OnExit later
            // sets its LogoutTime.
            BaseConfig.CurComputerUseTime = BaseConfig.ComputerUseTime.GetItem(BaseConfig.ComputerUseTime.GetCount() - 1);
            if (isRunWebDriver)
            {
                PublicConfig.IsRunWebDriver = true;
            }
            // Loaded before the message box manager is created, because that manager reads its
            // "BaseConfigMessageBoxManager" node from this language file.
            LanguageHelper.CurrentLanguageXml = LanguageHelper.GetXmlFileByLCIDAndLanguageFile(BaseConfig.CurrentTextEnum.ToString());
            var messageBoxManager = MessageBoxManager.CreateMessageBoxManager(IntPtr.Zero, string.Empty, false, string.Empty, LanguageHelper.GetXmlNodeByPath("BaseConfigMessageBoxManager"), new MessageBoxStyle { Font = "Courier New", AutoSize = false, SoundPath = string.Empty, Topmost = false });
            BaseConfig.InitializeByApp();
            BaseConfig.Log.LogEvent += BaseConfig.LogHandler;
            BaseConfig.Log.LogUIEvent += BaseConfig.LogUIHandler;
            BaseConfig.Log.LogExceptionEvent += BaseConfig.LogExceptionHandler;
            if (isOpenWorkbench)
            {
                // The workbench URL opens on its own thread with a 512 KB stack, and the ZHCN
                // language gets a different address from the other languages.
                messageBoxManager.Active(false);
                new Thread(() =>
                {
                    if (BaseConfig.CurrentTextEnum == TextEnum.ZHCN)
                        PtInvoke.OpenUrl(UgString.Reverse(UgAssembly.Base64Decoder(new byte[] { 0xB2, 0xB8, 0x93, 0xB2, 0x92, 0x6B, 0x92, 0x92, 0xB1, 0xB4, 0xB1, 0x8B, 0x91, 0x92, 0x96, 0x96, 0x91, 0xB2, 0x90, 0xE7, 0x88, 0x90, 0xD2, 0xD8, 0xDD, 0xD0, 0xD7, 0x75, 0xB8, 0xB4, 0xB1, 0xB6, 0x72, 0x72, 0xB9, 0xB1, 0x89, 0x8C, 0x74, 0xAF, 0xB6, 0xB3, 0xB1, 0x8F, 0xB0, 0xB8, 0x92, 0x77 })));
                    else
                        PtInvoke.OpenUrl(UgString.Reverse(UgAssembly.Base64Decoder(new byte[] { 0xB2, 0xB8, 0x93, 0xB2, 0x92, 0x6C, 0x92, 0x92, 0xB1, 0xB4, 0xB1, 0x8B, 0x91, 0x92, 0x96, 0x96, 0x91, 0xB2, 0x90, 0xE7, 0x88, 0x90, 0xD0, 0xD5, 0xDB, 0xD6, 0xD5, 0x72, 0xB8, 0x92, 0x93, 0xB4, 0xB1, 0x87, 0xB5, 0xB8, 0xB9, 0x90, 0xB8, 0x6E, 0x73, 0xAF, 0xB6, 0xB3, 0xB1, 0x8F, 0xB0, 0xB8, 0x92, 0x77 })));
                }, 512 * 1024).Start();
            }
            // Passes PublicConfig.IsRunWebDriver instead of the parsed switch, so web driver mode
            // already set in config also reports true.
            OnCreateCallback?.Invoke(PublicConfig.IsRunWebDriver);
        }

        private void HandDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            CrashDumpHelper.Handle(BaseConfig.UpdateInformationDirectory);
        }

        private void Reserved()
        {
        }

        /// <summary>
        /// 退出应用程序
        /// </summary>
        /// <param name="beforeRestart">重启应用程序之前执行，返回false将阻止重启操作</param>
        public static void ExitApplication(Func<bool> beforeRestart)
        {
            // A false result from beforeRestart cancels the whole exit, not just the restart.
            if (beforeRestart())
                ExitApplication(true);
        }

        /// <summary>
        /// 退出应用程序
        /// </summary>
        /// <param name="isRestart">是否重启应用程序</param>
        public static void ExitApplication(bool isRestart = false)
        {
            // IsExit becomes true before Application.Exit, so code that runs during shutdown can
            // already see it.
            IsExit = true;
            if (isRestart)
            {
                mIsRestartApp = true;
                System.Windows.Forms.Application.Exit();
            }
            else
                System.Windows.Forms.Application.Exit();
        }

        private static void Clear()
        {
        }

        private static void RestartApp()
        {
            // Does nothing when no RestartApp delegate has been set on BaseConfig.
            if (BaseConfig.RestartApp != null)
                BaseConfig.RestartApp();
        }
    }
}
