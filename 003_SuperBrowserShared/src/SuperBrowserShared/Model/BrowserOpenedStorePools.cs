/*
 * Declares a class that implements both the browser observer and the user observer interfaces, so
 * it supplies the callbacks those interfaces require. The browser callbacks take a browser data
 * provider, and the user callbacks take login results or user identifiers. Its constructor is
 * private, and a static field of its own type sits beside a static lock object, so any instance
 * can be created only from inside the class and can be shared process-wide through that field.
 * Each instance has its own string-keyed map of JSON objects. The proxy helpers are static and
 * need no instance. The constructor and every method are marked to block JIT inlining.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Configuration;
using System.Dynamic;

namespace SuperBrowserShared.Model
{
	public class BrowserOpenedStorePools : IBrowserObserver, IUserObserver
	{
		private static readonly string Tag = "BrowserOpenedStorePools";
		/// <summary>
		/// Static, so one lock object is shared by every caller in the process, whatever the
		/// instance.
		/// </summary>
		private static object pool_lock = new object();
		/// <summary>
		/// Only code inside this class can create a value for this field, because the constructor
		/// is private.
		/// </summary>
		private static BrowserOpenedStorePools pool;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static BrowserOpenedStorePools GetInstance()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private BrowserOpenedStorePools()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Set(string key, JObject data)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Send()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OpenFail(JObject data)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AddStorePorxyInfo(IBrowserDataProvider dataProvider, JObject proxyInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected static JObject GetReportData(string browserid, JObject proxy)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RemoveStorePorxyInfo(IBrowserDataProvider dataProvider, JObject proxyInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnBrowserEnvironmentFinish(IBrowserDataProvider dataProvider, string arguments, int debuggingPort)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnOpenSucceedBrowser(IBrowserDataProvider dataProvider)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnOpenFailureBrowser(IBrowserDataProvider dataProvider, int state, string msg, string netstate)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnRunningBrowser(IBrowserDataProvider dataProvider, int mode, int progress)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnCloseBrowser(IBrowserDataProvider dataProvider, int state)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnActivat(IBrowserDataProvider dataProvider)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnLogin(JObject result)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnLogout(string userId, string type, string msg)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnPreLogout(string userId, string info)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateStatus(bool status)
		{
		}

		/// <summary>
		/// Has no initializer, so it is null until code assigns it, and each instance holds its own
		/// map.
		/// </summary>
		private Dictionary<string, JObject> dataDic;
	}
}
