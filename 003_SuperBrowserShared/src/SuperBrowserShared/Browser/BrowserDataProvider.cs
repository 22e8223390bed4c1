using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.Plugin;
using SuperBrowserShared.Model.Repair;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SuperBrowserShared.Browser
{
	/// <summary>
	/// Supplies settings to a browser session and receives its events: the exit-IP and program checks
	/// (BrowserEnvSafetyModel), the fingerprints, the history and the profile's built-in plugins.
	/// </summary>
	public class BrowserDataProvider : BrowserDataProviderBase, IBrowserDataProvider, IBrowserDataProviderbase
	{
		public BrowserDataProvider(object browserId)
		{
			BrowserIdData = browserId;
			selfHelpRepairMode = new SelfHelpRepairModel(this);
			pluginInstallModel = new PluginInstallModel();
			environmentSafetyModel = new BrowserEnvSafetyModel(browserId?.ToString());
			canvasFingerprintModel = new CanvasFingerprintModel(this);
		}

		private void UpdateData(JObject config)
		{
		}

		public string GetHomePage()
		{
			// Callers must handle a null home page.
			return null;
		}

		// 出口 ip 检查（代理为启动信息的 ProxyInfo）
		public bool CheckIpInfo(JObject msgJsonData)
		{
			return environmentSafetyModel.CheckNetIp(msgJsonData, Profile?.StarBrowseInfo?.ProxyInfo, out _, out _, out _);
		}

		public bool CheckProxyIp(out string description)
		{
			bool passed = environmentSafetyModel.CheckNetIp(new JObject(), Profile?.StarBrowseInfo?.ProxyInfo, out string oldIP, out string newIP, out _);
			description = passed ? "" : $"{oldIP} -> {newIP}";
			return passed;
		}

		public bool CheckExeBlacklist()
		{
			return BrowserEnvSafetyModel.CheckExeBlacklist();
		}

		private JObject GetPlatformInfo(string jsonPlatformList, string id)
		{
			return null;
		}

		public void InitBlackWhiteList(BrowserTaskInfo taskInfo)
		{
		}

		public bool OnWebIPCPageStarted(JObject msgJsonData)
		{
			return true;
		}

		public JObject GetInjectJsInfo()
		{
			return null;
		}

		public bool InitTimeZoneInfo(out JObject timeZoneInfo)
		{
			return TimeZoneModel.InitTimeZoneInfo(BrowserId, null, Profile?.StarBrowseInfo?.ProxyInfo, out timeZoneInfo);
		}

		// 启动成功：开始出口 ip 监测，定时检查插件目录（损坏则自助修复）
		public override void OnBrowserStartSuccess()
		{
			environmentSafetyModel.OnBrowserStart(Profile?.StarBrowseInfo?.ProxyInfo);
			tokenSource = BuiltinPluginModel.TimingCheckPluginPathList(builtinPlugInPathList, selfHelpRepairMode.RepairPlugin);
		}

		public override void OnBrowserDispose(int exitedState)
		{
			tokenSource?.Cancel();
			environmentSafetyModel.OnBrowserDispose();
		}

		public bool OnWebIPCMessage(JObject msgInfo, Action<int, JToken> callBack)
		{
			// The callback is never invoked, and every message is reported as handled.
			return true;
		}

		private bool CommitLocalIpRuntimeChange(JArray args)
		{
			return true;
		}

		private bool CommitStoreIpChange(JArray args)
		{
			return true;
		}

		private JObject GetFillAccountData()
		{
			return null;
		}

		private JObject OnEnterStore(bool isFromWeb = false)
		{
			return null;
		}

		private JObject GetWaitState()
		{
			return null;
		}

		private JObject OnCheckCurrentIp(JObject msgInfo)
		{
			return null;
		}

		// 安装本资料的普通内置插件（按内核）
		public override void InitOtherConfig(BrowserTaskInfo taskInfo)
		{
			builtinPlugInPathList = pluginInstallModel.Install(this, BuiltinPluginModel.GetNormalPlugInList(ClientCoreType, Profile?.StarBrowseInfo, PublicConfig.IsRunWebDriver));
		}

		public override List<string> GetBuiltinPluginPaths()
		{
			return builtinPlugInPathList;
		}

		public bool PostSetInitJson(JObject cmdLine)
		{
			return true;
		}

		public bool InitPreferences(BrowserTaskInfo taskInfo)
		{
			return true;
		}

		public void OnResourceLoaded(JObject msgJsonData)
		{
		}

		public void OnBrowserStartFailure(int state, string msg)
		{
		}

		private void OnBuriedStoreError(bool isNetworkDetectError = false, int errorCode = -3, string errMsg = "")
		{
		}

		public void GetCanvasFingerprintInfo(BrowserTaskInfo taskInfo)
		{
			canvasFingerprintModel.GetCanvasFingerprintInfo(taskInfo);
		}

		public void OnAddCanvasFingerprint(JObject msgJsonData)
		{
			canvasFingerprintModel.OnUploadCanvasFingerprintInfo(msgJsonData);
		}

		public void OnAddWebGLFingerprint(JObject msgJsonData)
		{
			canvasFingerprintModel.OnUploadWebglFingerprintInfo(msgJsonData);
		}

		public void GetHistory(BrowserTaskInfo taskInfo)
		{
			(browserHistoryModel = browserHistoryModel ?? new BrowserHistoryModel(this)).GetHistory(out _);
		}

		public void UploadHistory()
		{
			browserHistoryModel?.UploadHistory();
		}

		// 插件已安装：其目录在本资料加载的插件目录中
		public override bool GetPluginInstalled(string pluginid)
		{
			return !string.IsNullOrEmpty(pluginid) && PluginPath.Get().TryGetValue(pluginid, out string path) && builtinPlugInPathList != null && builtinPlugInPathList.Contains(System.IO.Path.GetDirectoryName(path));
		}

		private void CheckIP(string path)
		{
		}

		private void TestSocket()
		{
		}

		private void TestInject()
		{
		}

		/// <summary>
		/// Strict mode is always on.
		/// </summary>
		public bool strict => true;

		/// <summary>
		/// There is no launcher page URL; callers get null.
		/// </summary>
		public string LauncherPageUrl => null;

		private static readonly string TAG;

		private readonly bool lockPath;

		private CancellationTokenSource tokenSource;

		private List<string> builtinPlugInPathList;

		private readonly SelfHelpRepairModel selfHelpRepairMode;

		private readonly PluginInstallModel pluginInstallModel;

		private readonly BrowserEnvSafetyModel environmentSafetyModel;

		private readonly CanvasFingerprintModel canvasFingerprintModel;

		private BrowserHistoryModel browserHistoryModel;
	}
}
