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
	/// Supplies settings to a browser session and receives its events; here every check passes and
	/// every data getter returns null.
	/// </summary>
	public class BrowserDataProvider : BrowserDataProviderBase, IBrowserDataProvider, IBrowserDataProviderbase
	{
		private void UpdateData(JObject config)
		{
		}

		public string GetHomePage()
		{
			// Callers must handle a null home page.
			return null;
		}

		public bool CheckIpInfo(JObject msgJsonData)
		{
			// The message contents are not inspected; the IP check always passes.
			return true;
		}

		public bool CheckProxyIp(out string description)
		{
			// Success comes with a null description, so callers must not assume a message is set
			// when the check passes.
			description = null;
			return true;
		}

		public bool CheckExeBlacklist()
		{
			// No program is ever reported as blacklisted.
			return true;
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
			// Returns true with null info, so success does not guarantee time-zone data is
			// present.
			timeZoneInfo = null;
			return true;
		}

		public override void OnBrowserStartSuccess()
		{
		}

		public override void OnBrowserDispose(int exitedState)
		{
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

		public override void InitOtherConfig(BrowserTaskInfo taskInfo)
		{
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
		}

		public void OnAddCanvasFingerprint(JObject msgJsonData)
		{
		}

		public void OnAddWebGLFingerprint(JObject msgJsonData)
		{
		}

		public void GetHistory(BrowserTaskInfo taskInfo)
		{
		}

		public void UploadHistory()
		{
		}

		public override bool GetPluginInstalled(string pluginid)
		{
			// Every plugin id, including null or empty, is reported as installed.
			return true;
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
