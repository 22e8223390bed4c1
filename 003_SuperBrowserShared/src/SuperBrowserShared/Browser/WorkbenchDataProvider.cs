/*
 * Supplies launch data for the workbench browser. Many of its browser hooks do nothing or return
 * fixed success values, so a workbench launch reports its proxy, blacklist, cookie and permission
 * checks as passed. InitData installs the built-in and configured workbench plugins, then starts a
 * timed check of their directories that calls a repair routine. The cancellation source for that
 * check is kept in a field so OnBrowserDispose can stop it. SetStartBrowserInfo fills in the
 * launch URL only when the caller left it empty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using SuperBrowserShared.Config;
using SuperBrowserShared.Helper;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.Plugin;
using System.Linq;
using File = System.IO.File;

namespace SuperBrowserShared.Browser
{
    public class WorkbenchDataProvider : BrowserDataProviderBase, IBrowserDataProvider, IBrowserDataProviderbase, IUserObserver
    {
        private static readonly string TAG;
        public static bool IsFirstRun = true;
        private static int ListenLocalIpChangeStatus;
        static WorkbenchDataProvider()
        {
            TAG = "WorkbenchDataProvider";
            // ListenLocalIpChange returns 0 here, so the status is always 0 once the type has been
            // initialised.
            ListenLocalIpChangeStatus = ListenLocalIpChange();
        }

        public bool strict => true;

        private readonly bool initFlag;

        private readonly PluginInstallModel pluginInstallModel;

        private static string sCurLocalIp;

        public WorkbenchDataProvider()
        {
            pluginInstallModel = new PluginInstallModel();
        }

        // 工作台的固定标识（BrowserManagerModel.OpenWorkbench）
        public static string GetWorkbenchId()
        {
            return "-1";
        }

        /// <summary>
        /// The workbench plugin's page once the plugin is installed, else null.
        /// </summary>
        public virtual string LauncherPageUrl => BuiltinPluginModel.GetPluginPath(BuiltinPluginModel.SBWorkbenchPName, this) == null ? null : BuiltinPluginModel.GetWorkbenchPluginLaunch(this);

        public static string GetBrowserTitle()
        {
            return null;
        }

        protected override StarBrowseInfo SetStartBrowserInfo(StarBrowseInfo info)
        {
            // Fills the URL in place on the same info object, which is then returned unchanged
            // apart from that.
            GetLaunchUrl(info, BrowserId);
            return info;
        }

        /// <summary>
        /// 获得此次启动的url地址
        /// </summary>
        public void GetLaunchUrl(StarBrowseInfo starInfo, string browserId)
        {
            // A URL supplied by the caller is kept as it is. An empty one becomes the workbench
            // plugin page. If that plugin is not installed, it falls back to GetHomePage, which
            // returns null here, so LaunchUrl stays null.
            if (string.IsNullOrEmpty(starInfo.LaunchUrl))
                starInfo.LaunchUrl = LauncherPageUrl ?? GetHomePage();
        }

        public void UpdataData(StarBrowseInfo starInfo, CoreType coreType)
        {
        }

        /// <summary>
        /// 得到主页
        /// </summary>
        public string GetHomePage()
        {
            return null;
        }

        /// <summary>
        /// 检测代理出口ip
        /// </summary>
        /// <param name="description">不为""时，表示检测失败，返回描述信息</param>
        public bool CheckProxyIp(out string description)
        {
            // 工作台不走代理：无出口 ip 可查
            description = "";
            return true;
        }

        /// <summary>
        /// 检测应用黑名单
        /// </summary>
        public bool CheckExeBlacklist()
        {
            return true;
        }

        /// <summary>
        /// 得到注入的js信息
        /// </summary>
        public JObject GetInjectJsInfo()
        {
            return null;
        }

        /// <summary>
        /// 初始化cookies操作信息
        /// </summary>
        public bool InitCookiesInfo(BrowserTaskInfo taskInfo)
        {
            return true;
        }

        private Newtonsoft.Json.Linq.JArray sysCookie;

        /// <summary>
        /// Stays null until InitData has run, and then holds whatever Install returned.
        /// </summary>
        private List<string> builtinPlugInPathList;

        private JArray CreateSysCookieArr()
        {
            return null;
        }

        // 安装工作台的内置插件，并定时检查其目录（损坏则重装）
        public override bool InitData(BrowserTaskInfo taskInfo)
        {
            // The built-in names come first and the configured names follow. Concat does not
            // remove duplicates, so a plugin named in both lists reaches Install twice. The
            // sequence is lazy and is only enumerated inside Install.
            var names = BuiltinPluginModel.GetWorkbenchPlugInList().Concat(PluginConfig.GetWorkbenchPlugInList());
            builtinPlugInPathList = pluginInstallModel.Install(this, names);
            // The returned source controls the periodic check, and each damaged path is passed to
            // RepairPlugin. Keeping it in tokenSource is what lets OnBrowserDispose end the check
            // when the browser closes.
            tokenSource = BuiltinPluginModel.TimingCheckPluginPathList(builtinPlugInPathList, new SuperBrowserShared.Model.Repair.SelfHelpRepairModel(this).RepairPlugin);
            return true;
        }

        public override List<string> GetBuiltinPluginPaths()
        {
            // Returns null if InitData has not yet been called.
            return builtinPlugInPathList;
        }

        public override bool GetPluginInstalled(string pluginid)
        {
            // A null or empty id returns false without reading PluginPath. Any other id counts as
            // installed only if it is a key in the map from PluginPath.Get().
            return !string.IsNullOrEmpty(pluginid) && PluginPath.Get().ContainsKey(pluginid);
        }

        public bool OnWebIPCPageStarted(JObject msgJsonData)
        {
            return true;
        }

        public void InitBlackWhiteList(BrowserTaskInfo taskInfo)
        {
        }

        public bool InitTimeZoneInfo(out JObject timeZoneInfo)
        {
            // The null-conditional chain passes null proxy info when Profile or its StarBrowseInfo
            // is missing. The second argument is always null for the workbench.
            return TimeZoneModel.InitTimeZoneInfo(BrowserId, null, Profile?.StarBrowseInfo?.ProxyInfo, out timeZoneInfo);
        }

        public bool InitPreferences(BrowserTaskInfo taskInfo)
        {
            return true;
        }

        public bool OnWebIPCMessage(JObject msgInfo, Action<int, JToken> callBack)
        {
            return true;
        }

        /// <summary>
        /// Assigned only by InitData.
        /// </summary>
        private CancellationTokenSource tokenSource;

        public override void InitOtherConfig(BrowserTaskInfo taskInfo)
        {
        }

        public bool PostSetInitJson(JObject cmdLine)
        {
            return true;
        }

        private void InitBrowserCustomeConfig(JObject cmdLine)
        {
        }

        public bool CheckIpInfo(JObject msgJsonData)
        {
            return true;
        }

        private void HandlePath(string path)
        {
        }

        public override void OnBrowserStartSuccess()
        {
        }

        public override void OnBrowserDispose(int exitedState)
        {
            // Does nothing if InitData never ran, because tokenSource is still null. Otherwise it
            // cancels the timed plugin-directory check.
            tokenSource?.Cancel();
        }

        private readonly string workPath;

        public object listenLocalIpChangeTask;

        private static int ListenLocalIpChange()
        {
            return 0;
        }

        public void OnLogin(JObject result)
        {
        }

        public void OnLogout(string userId, string type, string msg)
        {
        }

        public void OnPreLogout(string userId, string info)
        {
        }

        public void OnBrowserStartFailure(int state, string msg)
        {
        }

        /// <summary>
        /// 要求嵌入对象资源文件OnResourceLoaded
        /// </summary>
        public void OnResourceLoaded(JObject msgJsonData)
        {
        }

        public void GetCanvasFingerprintInfo(BrowserTaskInfo taskInfo)
        {
        }

        public void OnAddCanvasFingerprint(JObject msgJsonData)
        {
        }

        public void OnAddWebGLFingerprint(JObject msgJsonData)
        {
        }

        public void SetForceDownloadMessage()
        {
        }

        /// <summary>
        /// Callers get null rather than a completed Task, so awaiting the result directly would
        /// throw.
        /// </summary>
        public Task ReloadBlackWhiteList()
        {
            return null;
        }

        /// <summary>
        /// 获取权限的api
        /// </summary>
        public bool LoadPermission()
        {
            return true;
        }

        private FileStream holdFileStream;

        public void GetHistory(BrowserTaskInfo taskInfo)
        {
        }
    }
}
