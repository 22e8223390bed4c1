/*
 * Holds static state for browser-core lookups. When the type initializes, it fills BrowserDir from
 * a Definitions.FindRs resource lookup and creates a lock object. Its query methods take CoreType
 * and CoreBit filters that default to Undefined.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SuperBrowserCommonShared.Browser;
namespace SuperBrowserCommonShared.Helpers
{
	public class CoreHelper
	{
		private static string ChromePath;
		private static string FireFoxPath;
		/// <summary>
		/// BrowserDir is public and not readonly, so any code can overwrite the value the static
		/// constructor assigned.
		/// </summary>
		public static string BrowserDir;
		private static object corelock;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsDebugCore(string corePath)
		{
			return default(bool);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetCoreName(CoreType coreType)
		{
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RunWithCoreVersion(ICoreInfo coreInfo, Action<Version> action, string min_version = null)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<ICoreInfo> GetCoreInfoList(CoreType coreType = CoreType.Undefined, CoreBit coreBit = CoreBit.Undefined)
		{
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<CoreType> GetCoreTypeList()
		{
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<string> GetCoreAppNames()
		{
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Run(ICoreInfo coreInfo, Type type, string funName, Action action)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CoreHelper()
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		static CoreHelper()
		{
			BrowserDir = (string)Definitions.FindRs(219992);
			corelock = new object();
		}
	}
}
