/*
 * Exposes settings and system actions to a front end: each [NativeMethod] method is called with
 * its arguments and usually answers through the IPromise it receives. Many of them only read or
 * write a value in SessionConfigManager or ServerApiConfig and resolve with it, or with true.
 * Slower work runs on tasks, often on CefRenderPool.WorkTaskScheduler, and resolves the promise
 * from there. CheckProxy, CheckRDP and DeleteBrowserDataTemp resolve at once and report later, if
 * at all, through JsbHttpUtil events. The constructor registers the instance as a ServerApiConfig
 * observer and ExitApplication removes it; while registered, net line callbacks are forwarded to
 * JS through CallJsMethod. Three static fields share the language and two clearing flags across
 * all instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using Renci.SshNet.Common;
using SuperBrowserCommonShared;
using SuperBrowserCommonShared.Native;
using SuperBrowserShared.CefCore;
using SuperBrowserShared.Config;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.EnvironmentCheck;
using SuperBrowserShared.Native;
using SuperBrowserShared.Network;
using SuperBrowserShared.Util;
using RenciSftp = Renci.SshNet.SftpClient;

namespace SuperBrowserShared.Modules
{
    public class SystemInfoModule : BaseNativeModule, IServerApiConfigObserver
    {
        /// <summary>
        /// Set only by SetLanguageSetting and held only here, so GetLanguageSetting resolves null
        /// until the front end has set a language in this process.
        /// </summary>
        private static string sLanguage;
        private static bool clearBrowserDataTempIsView;
        /// <summary>
        /// True while a ClearAlwaysOpen task is running. A call that arrives meanwhile writes a new
        /// GUID under "alwaysOpen" and resolves true instead of starting a second clean.
        /// </summary>
        private static bool isClearing;

        public override string Name
        {
            get { return "SystemInfoModule"; }
        }

        /// <summary>
        /// Registering here is what makes ServerApiConfig call OnSelectNetLine,
        /// OnNotifyNetLineKeyChange and the other callbacks below. ExitApplication is the matching
        /// removal.
        /// </summary>
        public SystemInfoModule()
        {
            ServerApiConfig.AddObserver(this);
        }

        [NativeMethod]
        public void GetLocalGatewayFireWallEnable(IPromise promise)
        {

        }

        [NativeMethod]
        public void SetLocalGatewayFireWallEnable(IPromise promise)
        {

        }

        [NativeMethod]
        public void GetNotificationSetting(IPromise promise)
        {
            promise.Resolve(SessionConfigManager.Instance().GetNotificationEnabled());
        }

        [NativeMethod]
        public void SetNotificationSetting(bool isEnabled)
        {
            SessionConfigManager.Instance().SetNotificationEnabled(isEnabled);
        }

        [NativeMethod]
        public void SetHardwareAcceleration(bool isEnabled)
        {
            SessionConfigManager.Instance().SetHardwareAcceleration(isEnabled);
        }

        [NativeMethod]
        public void GetHardwareAcceleration(IPromise promise)
        {
            promise.Resolve(SessionConfigManager.Instance().GetHardwareAcceleration());
        }

        [NativeMethod]
        public void SetBrowserRunModel(string model)
        {
            ServerApiConfig.SetIsBadPolicy(model);
        }

        [NativeMethod]
        public void GetBrowserRunModel(IPromise promise)
        {
            promise.Resolve(ServerApiConfig.GetIsBadPolicy());
        }

        [NativeMethod]
        public void SetRunTimeDebugControl(int mode)
        {
            // The mode is stored first. The task then reads it back from SessionConfigManager
            // rather than using the argument, and applies it to the browser processes off the
            // calling thread, so this method returns before the change takes effect.
            SessionConfigManager.Instance().SetRuntimeDebugControl(mode);
            Task.Factory.StartNew(() =>
            {
                BrowserProcessHandler.ChangeDebugControl(SessionConfigManager.Instance().GetRuntimeDebugControl());
            });
        }

        [NativeMethod]
        public void GetCanvasCycleTime(IPromise promise)
        {
            promise.Resolve(SessionConfigManager.Instance().GetCanvasCycleTime());
        }

        [NativeMethod]
        public void RdpCheck(JObject data, IPromise promise)
        {
            // The four fields are read with GetSafeString, and the result of CheckRDP is resolved
            // on the calling thread, so the caller waits for the whole check.
            promise.Resolve(NativeIMP.Tools.CheckRDP(Utils.GetSafeString(data, "ip"), Utils.GetSafeString(data, "port"), Utils.GetSafeString(data, "username"), Utils.GetSafeString(data, "password")));
        }

        [NativeMethod]
        public void CheckLineStatus(IPromise promise)
        {
            // The speed test is started before the line info is read, and the info then goes back
            // under the "in_check" tag.
            ServerApiConfig.TestNetLineListSpeed();
            CallPromiseResolve(promise, "in_check", ServerApiConfig.GetNetLineInfo());
        }

        [NativeMethod]
        public void GetClientConfig(IPromise promise)
        {
            CallPromiseResolve(promise, "getConfig", ClientConfigParser.ToFormatJsonString(ClientConfigManager.GetInstance().GetClientConfig())); ;
        }

        [NativeMethod]
        public void GetVersion(IPromise promise)
        {
            var Version = ApplicationInfo.Version.ToString();
            promise.Resolve(Version);
        }

        [NativeMethod]
        public void GetReleasePhase(IPromise promise)
        {
            promise.Resolve(GetReleasePhaseStr());
        }

        /// <summary>
        /// Static so that GetReleasePhase and other code can call it directly. Each known
        /// environment maps to a fixed display label, and any value not listed falls to the default
        /// label.
        /// </summary>
        [NativeMethod]
        public static string GetReleasePhaseStr()
        {
            switch (ClientConfigManager.GetInstance().GetEnvironment())
            {
                case ClientEnvironment.RELEASE:
                    return "正式环境";
                case ClientEnvironment.PreRELEASE:
                    return "预发布环境";
                case ClientEnvironment.IT:
                    return "IT";
                case ClientEnvironment.UT:
                    return "UT";
                case ClientEnvironment.ST:
                    return "ST";
                case ClientEnvironment.DEV:
                    return "开发环境";
                case ClientEnvironment.LOCAL:
                    return "本地环境";
                default:
                    return "未知环境";
            }
        }

        /// <summary>
        /// Only WINDOWS and ANDROID have labels; any other platform value gives "Unknown".
        /// </summary>
        [NativeMethod]
        public static string GetPlatformStr()
        {
            switch (PlatformUtils.GetRuningPlatform())
            {
                case PlatformEnum.WINDOWS:
                    return "PC-win";
                case PlatformEnum.ANDROID:
                    return "PC-Andriod";
                default:
                    return "Unknown";
            }
        }

        [NativeMethod]
        public void GetSEMSApiPreUrl(IPromise promise)
        {
            // If GetApiPreUrlInfo returns null, the promise resolves null. Otherwise it resolves
            // the value stored under SERVICE_SEMS, or null when that key is absent.
            promise.Resolve(ServerApiConfig.GetApiPreUrlInfo()?.GetValue<string>(ServerApiConfig.SERVICE_SEMS, null));
        }

        [NativeMethod]
        public void GetNetLineInfo(IPromise promise)
        {
            CallPromiseResolve(promise, "in_netLine", ServerApiConfig.GetNetLineInfo());
        }

        [NativeMethod]
        public void GetApiPreUrlInfo(IPromise promise)
        {
            var custom = ServerApiConfig.GetCustomApiPreUrlInfo();

            // The payload is an empty object; strictly (whether the user set his own prefixes), the fixed
            // "default" tag and the custom prefixes are sent as extra properties, and debug logging is turned off for this call.
            CallPromiseResolve(promise, "in_pre_url", new JObject(), extendPropertyForJsValue:
                new { strictly = custom != null, default_url = "default", custom_url = custom }, isDebugLog: false);
        }

        [NativeMethod]
        public void SetCustomApiPreUrl(string tag, string url)
        {
            ServerApiConfig.SetCustomApiPreUrl(tag, url);
        }

        [NativeMethod]
        public void SetSelectNetLineKey(string key)
        {
            ServerApiConfig.SetSelectNetLineKey(key);
        }

        [NativeMethod]
        public void ExitApplication()
        {
            // Only unregisters this module from ServerApiConfig. After it, net line changes are no
            // longer forwarded to JS, and the process keeps running.
            ServerApiConfig.RemoveObserver(this);
        }
        [NativeMethod]
        public void RestartApplication()
        {
            // Writes a marker entry to the log before the restart, so the restart can be found
            // there.
            Logger.Info(new { RestartApplication=123}.ToJSON());
            // The path and id are taken before the helper starts, so they describe this process.
            // It exits right after Start, without waiting for the helper.
            string path = Process.GetCurrentProcess().MainModule.FileName;
            int id = Process.GetCurrentProcess().Id;
            // The current executable's path (quoted) and process id go to RestartApp.exe as two arguments.
            new Process() { StartInfo = { FileName = "RestartApp.exe", UseShellExecute = true, CreateNoWindow = false, WindowStyle=ProcessWindowStyle.Hidden,WorkingDirectory = AppConstant.ApkPath,Arguments = "\"" + path + "\" " + id } }.Start();
            //执行完成后关闭当前程序   
            Environment.Exit(0);
        }

        [NativeMethod]
        public void GetIsDefaultBrowser(IPromise promise)
        {
            promise.Resolve(CommonNativeIMP.SysInfoHelper.IsDefaultBrowser());
        }


        [NativeMethod]
        public void SetDefaultBrowser()
        {
            CommonNativeIMP.SysInfoHelper.SetDefaultBrowser();
        }

        [NativeMethod]
        public void GetLanguageSetting(IPromise promise)
        {
            promise.Resolve(sLanguage);
        }

        [NativeMethod]
        public void SetLanguageSetting(string language)
        {
            // The value is kept in the static field first, and then CefI18N is told about the
            // change, so a read from GetLanguageSetting after this call sees the new value.
            sLanguage = language;
            CefI18N.GetInstance().OnLanguageChanged(sLanguage);
        }

        [NativeMethod]
        public void ClipText(string text)
        {
            // Clipboard access needs an STA thread, so a dedicated thread is created with that
            // apartment state. Join blocks the caller until the text is set.
            Thread thread = new Thread(() => RunClipText(text));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join(); //Wait for the thread to end
        }

        [STAThread]
        private void RunClipText(string text)
        {
            // SetText refuses an empty or missing text; there is nothing to copy then.
            if (!string.IsNullOrEmpty(text))
            {
                Clipboard.SetText(text);
            }
        }

        [NativeMethod]
        public void CheckNewVersion(IPromise promise)
        {
            // The TaskCompletionSource turns the callback API into a task: CheckNewVersion calls
            // SetResult with an int, and the continuation resolves that int serialized to JSON. If
            // the callback is never invoked, the promise is never resolved.
            var check = new TaskCompletionSource<int>();
            NativeIMP.UpdaterHelper.CheckNewVersion(false, check.SetResult);
            check.Task.ContinueWith(task =>
            {
                promise.Resolve(task.Result.ToJSON());
            });
        }

        [NativeMethod]
        public void GetUpdateInfos(IPromise promise)
        {
            // The update info lookup runs on the thread pool, and its result is resolved from the
            // continuation once it finishes.
            Task.Run(() => NativeIMP.UpdaterHelper.GetUpdateInfos()).ContinueWith((task)=>
            {
                promise.Resolve(task.Result);
            });
        }

        [NativeMethod]
        public void UpdateVersion(string version,IPromise promise)
        {
           
            // While the update runs, each progress callback is posted as an event through
            // PostUpdateProgress. The final state returned by UpdateVersion resolves the promise
            // only after the task completes.
            Task.Run(() => NativeIMP.UpdaterHelper.UpdateVersion(version, (downstate,percentage) =>
            {
                PostUpdateProgress(downstate, percentage);
            })).ContinueWith((upstate) => { promise.Resolve(upstate.Result); });
        }
        /// <summary>
        /// Sends one progress step to the front end as "update_web_event", carrying the download
        /// state and percentage unchanged.
        /// </summary>
        private void PostUpdateProgress(int downstate ,double percentage)
        {
            JsbHttpUtil.PostEventToFe(new HttpParam
            {
                url = "update_web_event",
                data=new
                {
                    downstate=downstate,
                    percentage= percentage
            }
            });
        }
       

        [NativeMethod]
        public void GetUsedRust(IPromise promise)
        {
            promise.Resolve(SessionConfigManager.Instance().GetRustStatus());
        }

        [NativeMethod]
        public void SetUsedRust(int type, IPromise promise)
        {
            // The value is stored without validation, and the promise always resolves true.
            SessionConfigManager.Instance().SetRustStatus(type);
            promise.Resolve(true);
        }

        [NativeMethod]
        public void GetCanUsedRust(IPromise promise)
        {
            // True exactly when a RustHttpRequestHelpers instance exists; nothing is created here.
            promise.Resolve(RustHttpRequestHelpers.Instance != null);
        }

        //判断是否需要执行检测流程
        [NativeMethod]
        public void GetCheckEnvResult(CheckType checkType, IPromise promise)
        {
            Task.Factory.StartNew(() =>
            {
                // Reduces the status to a bool: only HaveChecked gives true, and NotChecked or any
                // other status gives false.
                promise.Resolve(GetCheckStatus(checkType) == CheckStatus.HaveChecked ? true : false);
            }, new CancellationToken(), TaskCreationOptions.None, CefRenderPool.WorkTaskScheduler);
        }

        //获取检测状态
        [NativeMethod]
        public void GetCheckEnvStatus(CheckType checkType, IPromise promise)
        {
            Task.Factory.StartNew(() =>
            {
                promise.Resolve(GetCheckStatus(checkType));
            }, new CancellationToken(), TaskCreationOptions.None, CefRenderPool.WorkTaskScheduler);
        }

        [NativeMethod]
        public void StartCheckEnv(IPromise promise)
        {
            // Resolves as soon as Start returns, without waiting for the check to finish;
            // GetCheckEnvStatus reports its progress.
            CheckSystemInfoModel.Instance().Start();
            promise.Resolve();
        }

        [NativeMethod]
        public void StopCheckEnv(IPromise promise)
        {
            Task.Factory.StartNew(() => {
                // Stop runs on the work scheduler, and the promise is resolved only after Stop
                // returns.
                CheckSystemInfoModel.Instance().Stop();               
                promise.Resolve();
            }, new CancellationToken(), TaskCreationOptions.None, CefRenderPool.WorkTaskScheduler);
        }

        [NativeMethod]
        public void StartOptimize(JObject data, IPromise promise)
        {
            Task.Factory.StartNew(() => {
                // Only the cache step can change the result. For {"cache":true,"nature":false} the
                // promise gets CleanLocalFolder's result, for {"cache":false,"nature":true} it
                // gets true, and both keys must be present for the casts to succeed.
                bool status = true;

                if ((bool)data["cache"]) {
                    Logger.Info("优化中，开始清理无用缓存");
                    status = BROps.CleanLocalFolder();
                }
                if ((bool)data["nature"]) {
                    Logger.Info("优化中，开始清理浏览器缓存");
                    // The return value of GetLocalProfiles is not used, so this step never affects
                    // status.
                    ProfileManager.GetLocalProfiles(false);
                }

                promise.Resolve(status);
            }, new CancellationToken(), TaskCreationOptions.None, CefRenderPool.WorkTaskScheduler);
        }

        [NativeMethod]
        public void ReloadBlackWhiteList(string url, IPromise promise)
        {
            //调取后台接口
            var result = HttpHelper.CheckUrlAccessLimit(url).Result;
            // Reading .Result above blocks this call until the HTTP check completes. A null result
            // resolves null rather than failing.
            promise.Resolve(result?.Data);
        }

        public void OnSelectNetLine()
        {
            // Called by ServerApiConfig through the observer registration; it only notifies JS,
            // which then reads the new state itself.
            CallJsMethod("onSelectNetLine");
        }

        public void OnNotifyNetLineKeyChange(string key)
        {
            // The key is not forwarded; a key change is reported to JS the same way as a line
            // selection.
            OnSelectNetLine();
        }

        public void OnNetLineInfoChange()
        {
            // Forwards a net line info change to JS so it can call GetNetLineInfo again.
            CallJsMethod("onNetLineInfoChange");
        }

        [NativeMethod]
        public void AddCert(IPromise promise)
        {
            Task.Factory.StartNew(() =>
            {
                // The certificate step runs on the work scheduler, and its result is resolved as
                // returned.
                promise.Resolve(CommonNativeIMP.SysInfoHelper.AddCert());
            }, new CancellationToken(), TaskCreationOptions.None, CefRenderPool.WorkTaskScheduler);
        }

        #region 防关联
        /// <summary>
        /// 获取mac列表
        /// </summary>
        [NativeMethod]
        public void GetMacs(IPromise promise)
        {
            var macs = CommonNativeIMP.SysInfoHelper.GetMacs();

            // The MAC list is wrapped as a JSON string with code 0 and an empty msg; this method
            // never produces any other code.
            promise.Resolve(new { code = 0, data = macs, msg = "" }.ToJSON());
        }

        [NativeMethod]
        public void GetAutoStart(IPromise promise)
        {
            promise.Resolve(CommonNativeIMP.SysInfoHelper.GetAutoStart());
        }

        [NativeMethod]
        public void SetAutoStart(int type, IPromise promise)
        {
            // The type is passed on unchanged, and the promise resolves true whatever SetAutoStart
            // does.
            CommonNativeIMP.SysInfoHelper.SetAutoStart(type);
            promise.Resolve(true);
        }

        /// <summary>
        /// 启动检测新版本提示开关:1开 2关
        /// </summary>
        [NativeMethod]
        public void GetAutoCheckNewVersion(IPromise promise)
        {
            promise.Resolve(SessionConfigManager.Instance().GetAutoCheckNewVersion());
        }

        /// <summary>
        /// 启动检测新版本提示开关:1开 2关
        /// </summary>
       
        [NativeMethod]
        public void SetAutoCheckNewVersion(int is_auto, IPromise promise)
        {
            // Stored as given (1 on, 2 off per the summary); other values are not rejected here.
            SessionConfigManager.Instance().SetAutoCheckNewVersion(is_auto);
            promise.Resolve(true);
        }

        [NativeMethod]
        public void GetCloseConfirmation(IPromise promise)
        {
            promise.Resolve(SessionConfigManager.Instance().GetCloseConfirmation());
        }

        [NativeMethod]
        public void SetCloseConfirmation(int is_alert, IPromise promise)
        {
            // Stored without validation; the promise always resolves true.
            SessionConfigManager.Instance().SetCloseConfirmation(is_alert);
            promise.Resolve(true);
        }

        #endregion

        #region 网站缩放 - 防关联
        /// <summary>
        /// 获取默认缩放级别
        /// </summary>
        [NativeMethod]
        public void GetDefaultZoomLevel(IPromise promise)
        {
            promise.Resolve(SessionConfigManager.Instance().GetDefZoomIndex());
        }

        /// <summary>
        /// 设置默认缩放级别
        /// </summary>
        [NativeMethod]
        public void SetDefaultZoomLevel(int level, IPromise promise)
        {
            // The level is stored as an index through SetDefZoomIndex, and no range check is done
            // here.
            SessionConfigManager.Instance().SetDefZoomIndex(level);

            promise.Resolve(true);
        }

        /// <summary>
        /// 获取浏览器尺寸缩放比例
        /// </summary>
        [NativeMethod]
        public void GetBrowserSizeZoom(IPromise promise)
        {
            promise.Resolve(SessionConfigManager.Instance().GetBorwserZoomRatio());
        }

        [NativeMethod]
        public void SetBrowserSizeZoom(int level, IPromise promise)
        {
            // Stored through SetBorwserZoomRatio as given, and true is resolved afterwards.
            SessionConfigManager.Instance().SetBorwserZoomRatio(level);
            promise.Resolve(true);
        }

        #endregion

        #region 下载
        [NativeMethod]
        public void GetIsPromptForDownload(IPromise promise)
        {
            promise.Resolve(SessionConfigManager.Instance().GetIsPromptForDownload());
        }

        [NativeMethod]
        public void SetIsPromptForDownload(int is_prompt, IPromise promise)
        {
            // The int is stored as given, and true is resolved afterwards.
            SessionConfigManager.Instance().SetIsPromptForDownload(is_prompt);
            promise.Resolve(true);
        }
        #endregion
        /// <summary>
        /// 获取显示比例
        /// </summary>
        [NativeMethod]
        public void GetWindowRatio(IPromise promise)
        {
            promise.Resolve(SessionConfigManager.Instance().GetWindowRatio());
        }
        /// <summary>
        /// 设置显示比例
        /// </summary>
        [NativeMethod]
        public void SetWindowRatio(int radio, IPromise promise)
        {
            // The ratio is stored without validation before resolving true.
            SessionConfigManager.Instance().SetWindowRatio(radio);

            promise.Resolve(true);
        }


        [NativeMethod]
        public void GetEnabledBookmarkRecommend(IPromise promise)
        {
            promise.Resolve(SessionConfigManager.Instance().GetBookmarkRecommend());
        }

        [NativeMethod]
        public void SetEnabledBookmarkRecommend(int is_prompt, IPromise promise)
        {
            // Stored as given, and the promise always resolves true.
            SessionConfigManager.Instance().SetBookmarkRecommend(is_prompt);

            promise.Resolve(true);
        }

        [NativeMethod]
        public void GetNotificationSoundStatus(IPromise promise)
        {
            promise.Resolve(SessionConfigManager.Instance().GetNotificationStatus());
        }

        [NativeMethod]
        public void SetNotificationSoundStatus(int status, IPromise promise)
        {
            // Stored as given, and the promise always resolves true.
            SessionConfigManager.Instance().SetNotificationStatus(status);

            promise.Resolve(true);
        }

        /// <summary>
        /// 设置最多占用存储空间
        /// </summary>
        [NativeMethod]
        public void SetBrowserDataTempSize(JObject jObject, IPromise promise)
        {
            // The initial 10 is replaced on both paths. A placeholder value wins over size:
            // {"placeholder":"5","size":"20"} stores 5, while {"size":"20"} with a null
            // placeholder stores 20. A missing or non-numeric value makes int.Parse throw before
            // anything is stored.
            int size = 10;
            var placeholder = Utils.GetSafeString(jObject, "placeholder");
            if (placeholder == null) {
                size = int.Parse(Utils.GetSafeString(jObject, "size"));
            }
            else {
                size = int.Parse(Utils.GetSafeString(jObject, "placeholder"));
            }
           
            SessionConfigManager.Instance().SetMaxsize(size);
            promise.Resolve(true);
        }

        /// <summary>
        /// 获取最多占用存储空间
        /// </summary>
        [NativeMethod]
        public void GetBrowserDataTempSize(IPromise promise)
        {
            var size = SessionConfigManager.Instance().GetMaxsize();
            // The size is resolved as a string, not as a number.
            promise.Resolve(size.ToString());
        }

        [NativeMethod]
        public void GetBrowserDataTempUsedSize(IPromise promise)
        {
            Task.Factory.StartNew(() => {
                // Measuring the used size runs on the work scheduler, so the calling thread is not
                // held while folders are scanned.
                var resul = BROps.GetTempUsesSize();
                promise.Resolve(resul);
            }, new CancellationToken(), TaskCreationOptions.None, CefRenderPool.WorkTaskScheduler);
        }

        //清除浏览data缓存
        [NativeMethod]
        public void DeleteBrowserDataTemp(IPromise promise)
        {
            // The clean runs on the default scheduler, and true is resolved immediately, so the
            // promise says nothing about whether the clean succeeded.
            Task.Factory.StartNew(() =>
            {
                BROps.CleanLocalFolder(false, false, true);
            });
            promise.Resolve(true);
        }

        #region 流媒体环境检测
        [NativeMethod]
        public void GetVideoAuthStatus(IPromise promise)
        {
            // Starts the background file check and resolves with whatever GetInitVideoAuthInfo
            // holds at that moment, without waiting for the check.
            VideoAuthHelper.CheckFilesExistBackground();
            promise.Resolve(VideoAuthHelper.GetInitVideoAuthInfo());
        }

        [NativeMethod]
        public void VideoAuthInstall(IPromise promise)
        {
            Task.Factory.StartNew(() =>
            {
                // The install runs on the work scheduler, and its return value is resolved as is.
                promise.Resolve(VideoAuthHelper.InstallVideoAuth());
            }, new CancellationToken(), TaskCreationOptions.None, CefRenderPool.WorkTaskScheduler);
        }

        [NativeMethod]
        public void VideoAuthUnstall(IPromise promise)
        {
            Task.Factory.StartNew(() =>
            {
                // The uninstall runs on the work scheduler, and its return value is resolved as
                // is.
                promise.Resolve(VideoAuthHelper.UnstallVideoAuth());
            }, new CancellationToken(), TaskCreationOptions.None, CefRenderPool.WorkTaskScheduler);
        }

        [NativeMethod]
        public void VideoAuthIsNotice()
        {
            // Records that the notice was shown by passing true; no promise is involved.
            VideoAuthHelper.UpdateNotice(true);
        }
        #endregion

        [NativeMethod]
        public void isEnableViewAmazonPayment(IPromise promise)
        {
            promise.Resolve(ServerApiConfig.GetEnableViewAmazonPayment());
        }

        [NativeMethod]
        public void GetWelvozoSecurityPages(IPromise promise)
        {
            var url = ServerApiConfig.GetSecurityPageURL();
            // The URL from ServerApiConfig is nested under data together with a fixed
            // new_tab_style of "full_size", and sent back under the "on_welvozo_tasks" tag.
            CallPromiseResolve(promise, "on_welvozo_tasks", new JObject
            {
                  new JProperty("data",new JObject{
                         {"url",url },
                         {"new_tab_style","full_size"},
                }),
            });
        }

        [NativeMethod]
        public void SystemRestart()
        {
        }

        [NativeMethod]
        public void CheckProxy(JObject jObject, IPromise promise)
        {
            // The fields are read before the task starts, but "type" is read inside the task from
            // the same JObject.
            var host = Utils.GetSafeString(jObject, "ip");
            var port = (Utils.GetSafeString(jObject, "port"));
            var username = Utils.GetSafeString(jObject, "username");
            var password = Utils.GetSafeString(jObject, "password");
            Task.Factory.StartNew(() =>
            {
                var result = NativeIMP.Tools.CheckProxy(host, port, username, password, Utils.GetSafeString(jObject, "type"));
                {
                    // ret 0 is success, and only then is errMsg empty and errorCode 0; a failure
                    // reports its message with errorCode -1.
                    var succeeded = (int)result["ret"] == 0;
                    var messages = (string)result["msg"];

                    JsbHttpUtil.PostEventToFe(new HttpParam
                    {
                        type = 6,
                        url = "on_socket_check",
                        data = new
                        {
                            errMsg = succeeded ? "" : messages,
                            errorCode = succeeded ? 0 : -1,
                            data = succeeded
                        }
                    });
                }
            }, new CancellationToken(), TaskCreationOptions.None, CefRenderPool.WorkTaskScheduler);
            // Resolves true right after scheduling, before the check runs. The real outcome
            // arrives only as the type 6 "on_socket_check" event.
            promise.Resolve(true);
        }

        /// <summary>
        /// 检测没有登陆账号的情况下，对代理进行检测效果
        /// </summary>
        [NativeMethod]
        public void CheckRDP(JObject jObject, IPromise promise)
        {
            var host = Utils.GetSafeString(jObject, "ip");
            var port = (Utils.GetSafeString(jObject, "port"));
            var username = Utils.GetSafeString(jObject, "username");
            var password = Utils.GetSafeString(jObject, "password");
            Task.Factory.StartNew(() =>
            {
                // If the local port is already in use, no proxy check is made. The event carries
                // errorCode -2, data false, and the owning program's name and process id in
                // errMsg.
                var status = ProxyIpPortUtil.CheckLocalPortBind(port);
                if (status != null && status.isUse)
                {
                    JsbHttpUtil.PostEventToFe(new HttpParam
                    {
                        type = 6,
                        url = "on_socket_check",
                        data = new
                        {
                            errMsg = $"远程检测启动说明：端口被占用，端口占用程序:{status.info.name},进程ID：{status.info.pid}",
                            errorCode = -2,
                            data = false
                        }
                    });
                }
                else
                {
                    var result = NativeIMP.Tools.CheckProxy(host, port, username, password, Utils.GetSafeString(jObject, "type"));
                    {
                        // Uses the same ret-to-event mapping as CheckProxy, so the front end
                        // handles both results alike.
                        var succeeded = (int)result["ret"] == 0;
                        var messages = (string)result["msg"];

                        JsbHttpUtil.PostEventToFe(new HttpParam
                        {
                            type = 6,
                            url = "on_socket_check",
                            data = new
                            {
                                errMsg = succeeded ? "" : messages,
                                errorCode = succeeded ? 0 : -1,
                                data = succeeded
                            }
                        });
                    }
                }
            }, new CancellationToken(), TaskCreationOptions.None, CefRenderPool.WorkTaskScheduler);
            // As in CheckProxy, the promise only confirms that the check was scheduled.
            promise.Resolve(true);
        }

        #region 清除缓存广告功能
        [NativeMethod]
        public void SetClearBrowserDataTempView(int isView, IPromise promise)
        {
            // The flag becomes true whatever isView holds. The isView value itself is saved as a
            // string under "isClearBrowserDataTempView", and the promise gets SaveData's result.
            clearBrowserDataTempIsView = true;
            var resul = LocalLevelDBBridge.GetInstance().SaveData("isClearBrowserDataTempView", isView.ToString());
            promise.Resolve(resul);
        }

        [NativeMethod]
        public void ClearAlwaysOpen(IPromise promise)
        {
            if (isClearing)
            {
                // A new GUID is written each time, so every call made during a clean stores a
                // different value under "alwaysOpen".
                LocalLevelDBBridge.GetInstance().SaveData("alwaysOpen", Guid.NewGuid().ToString());
                promise.Resolve(true);
                return;
            }
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The flag is set inside the task. The finally block clears it even if the
                    // clean throws, but in that case the promise is not resolved.
                    isClearing = true;
                    // The clean receives a callback and can call it to ask LocalLevelDBBridge
                    // whether always-open is set while it works.
                    var status = BROps.CleanLisenceAlwaysFile(() =>
                    {
                        return LocalLevelDBBridge.GetInstance().IsAlwaysOpen();
                    });
                    promise.Resolve(status);
                }
                finally
                {
                    isClearing = false;
                }

            }, new CancellationToken(), TaskCreationOptions.None, CefRenderPool.WorkTaskScheduler);
        }
        #endregion

        [NativeMethod]
        public void RecordES(string key, JObject data, IPromise promise)
        {
            // Only logs the key and data together as JSON, then resolves with no value.
            Logger.Info(new { key = key, data = data }.ToJSON());

            promise.Resolve();
        }

        [NativeMethod]
        public void SetLocalDnsStatus(string status, IPromise promise)
        {
            // An empty status is sent as -1 and anything else is parsed as an int, so a
            // non-numeric status throws before the event is posted or the promise resolved.
            JsbHttpUtil.PostEventToFeInner(new HttpParam
            {
                url = "on_web_start_dns_status",
                data = status == "" ? -1 : Int32.Parse(status)
            });

            promise.Resolve();
        }

        [NativeMethod]
        public void GetLocalDnsStatus(IPromise promise)
        {
            var dns_status = -1;
            Task.Factory.StartNew(() =>
            {
                // The -1 start value is always replaced by the CheckTCPPort result for the ports
                // from COUNTRY_START_PORT to COUNTRY_START_PORT plus COUNTRY_START_NUM. The check
                // runs on the default scheduler.
                dns_status = SocketHelper.CheckTCPPort(AppConstant.COUNTRY_START_PORT, AppConstant.COUNTRY_START_PORT + AppConstant.COUNTRY_START_NUM);
                promise.Resolve(dns_status);
            });
        }


        #region 线路置顶
        /// <summary>
        /// 置顶ID列表：测试,国内,美国...
        /// </summary>
        [NativeMethod]
        public void SetLineIds(JArray ids, IPromise promise)
        {
            // The JArray is handed to NetLineIdUtil unchanged, and the promise resolves with no
            // value.
            NetLineIdUtil.GetInstance().SetLineIds(ids);
            promise.Resolve();
        }

        /// <summary>
        /// 获取置顶ID列表：测试,国内,美国...
        /// </summary>
        [NativeMethod]
        public void GetLineIds(IPromise promise)
        {
           // Resolves with whatever list NetLineIdUtil currently holds, in its stored order.
           promise.Resolve(NetLineIdUtil.GetInstance().GetLineIds());
        }
        #endregion

        public void OnSipLineInfoChange()
        {
            // Forwards a SIP line info change to JS in the same way as the net line callbacks.
            CallJsMethod("onSipLineInfoChange");
        }

        #region 下载弹框
        /// <summary>
        /// 是否显示下载弹框：true显示 
        /// </summary>
        [NativeMethod]
        public void GetIsShowDownloadConfirm(IPromise promise)
        {
            promise.Resolve(SessionConfigManager.Instance().GetIsShowDownloadConfirm());
        }

        /// <summary>
        /// 设置是否显示下载弹框
        /// </summary>
        [NativeMethod]
        public void SetIsShowDownloadConfirm(bool bl, IPromise promise)
        {
            // The bool is stored as given, and the promise resolves with no value.
            SessionConfigManager.Instance().SetIsShowDownloadConfirm(bl);
            promise.Resolve();
        }
        #endregion

        #region 检测缓存文件夹
        /// <summary>
        /// 检查缓存文件夹功能
        /// </summary>
        [NativeMethod]
        public void CheckCacheFloder(IPromise promise)
        {
            // Resolves with the result of CheckTempFloder as returned.
            promise.Resolve(BROps.CheckTempFloder());
        }

        /// <summary>
        /// 恢复隔离缓存文件夹
        /// </summary>
        [NativeMethod]
        public void RevertCacheFloder(IPromise promise)
        {
            // Resolves with the result of RecoverTempFloder as returned.
            promise.Resolve(BROps.RecoverTempFloder());
        }
        #endregion
    
        /// <summary>The check's status (NotChecked until it first runs).</summary>
        private static CheckStatus GetCheckStatus(CheckType checkType)
        {
            // Only DISK selects the disk check; every other check type uses the system info check.
            ICheck check = checkType == CheckType.DISK ? CheckDiskModel.Instance() : CheckSystemInfoModel.Instance();
            // A null instance also yields NotChecked, because the null-conditional call leaves a
            // null that the ?? replaces.
            return check?.GetCheckStatus() ?? CheckStatus.NotChecked;
        }
    }
}
