/*
 * Estimates display scaling by dividing the primary monitor's height from GetMonitorInfo by WPF's
 * SystemParameters.PrimaryScreenHeight, for example 1080 / 720 = 1.5. It falls back to 1.0 when
 * either height is zero.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace NoticeShared
{
    public class ScreenHelper
    {
		public static double GetScalingRatio()
		{
			var logicalScreenHeight = GetLogicalHeight();
			var actualScreenHeight = GetActualHeight();
			if (logicalScreenHeight > 0 && actualScreenHeight > 0)
			{
				return logicalScreenHeight / actualScreenHeight;
			}
			return 1.0;
		}

		private static double GetActualHeight()
		{
			return SystemParameters.PrimaryScreenHeight;
		}

		private static double GetLogicalHeight()
		{
			var logicalHeight = 0.0;
			var proc = new WindowsMonitorAPI.MonitorEnumProc((IntPtr hMonitor, IntPtr hdc, IntPtr lprcMonitor, IntPtr lParam) =>
			{
				var mi = new WindowsMonitorAPI.MONITORINFOEX();
				WindowsMonitorAPI.GetMonitorInfo(new HandleRef(null, hMonitor), mi);
				if ((mi.dwFlags & WindowsMonitorAPI.MONITORINFOF_PRIMARY) != 0)
				{
					logicalHeight = (mi.rcMonitor.bottom - mi.rcMonitor.top);
				}
				// Returning true keeps the enumeration going over every monitor; only the one
				// flagged primary sets the height.
				return true;
			});
			WindowsMonitorAPI.EnumDisplayMonitors(WindowsMonitorAPI.NullHandleRef, null, proc, IntPtr.Zero);
			return logicalHeight;
		}
	}
}
