using System;
using SuperBrowserCommonShared.Helpers;

namespace WinSuperBrowserShared
{
	public static class SBSUtil
	{
		/// <summary>
		/// The same text on the same machine and user always gives the same hash, so two processes
		/// derive one pipe name from it.
		/// </summary>
		public static string GetLocalHash(string value)
		{
			return SecurityHelper.GetMD5(Environment.MachineName + "_" + Environment.UserName + "_" + value);
		}
	}
}
