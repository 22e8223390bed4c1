/*
 * Declares an attribute that tags code with a core type and a version string. Also declares a
 * static error-reporting helper whose upload host, upload path and error-type codes are fixed once
 * in its static constructor.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web;
namespace SuperBrowserCommonShared.Helpers
{
	/// <summary>
	/// AllowMultiple lets one target carry several CoreNeed tags, for example one per core type.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class CoreNeed : Attribute
	{
		public Version version;
		public SuperBrowserCommonShared.Browser.CoreType coreType;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CoreNeed(SuperBrowserCommonShared.Browser.CoreType coreType, string version)
		{
		}
	}
	public static class ExceptionHelpers
	{
		private static string UPLOAD_HOST;
		private static string UPLOAD_PATH;
		public static int TYPE_JS_ERR;
		public static int TYPE_JS_UI_ERR;
		public static int TYPE_NATIVE_ERR;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void HandException(string msg, bool useDeveloperSupport, int type)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetUploadHost(string host)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetUploadPath(string path)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UploadErrLog(object msg, int type, Action<bool> onCompleted)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void Restart()
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		static ExceptionHelpers()
		{
			ExceptionHelpers.UPLOAD_HOST = (string)Definitions.FindRs(220112);
			ExceptionHelpers.UPLOAD_PATH = (string)Definitions.FindRs(220148);
			ExceptionHelpers.TYPE_JS_ERR = 0;
			ExceptionHelpers.TYPE_JS_UI_ERR = 1;
			ExceptionHelpers.TYPE_NATIVE_ERR = 2;
		}
	}
}
