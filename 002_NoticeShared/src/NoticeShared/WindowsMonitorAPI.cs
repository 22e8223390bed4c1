using System;
using System.Runtime.InteropServices;

namespace NoticeShared
{
	/// <summary>
	/// user32 显示器接口（EnumDisplayMonitors / GetMonitorInfo），供 ScreenHelper 取主屏的物理高度
	/// </summary>
	public class WindowsMonitorAPI
	{
		/// <summary>
		/// This bit is set in MONITORINFOEX.dwFlags for the primary display. Test it with (dwFlags
		/// &amp; MONITORINFOF_PRIMARY) != 0.
		/// </summary>
		public const int MONITORINFOF_PRIMARY = 0x00000001;

		public static readonly HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);

		/// <summary>
		/// Return true to keep enumerating monitors, or false to stop.
		/// </summary>
		public delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdc, IntPtr lprcMonitor, IntPtr lParam);

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		/// <summary>
		/// This is a class, not a struct, so null can be passed to EnumDisplayMonitors to mean no
		/// clipping.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class COMRECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
		public class MONITORINFOEX
		{
			/// <summary>
			/// cbSize must equal the marshalled size or GetMonitorInfo fails. This size includes
			/// szDevice, which selects the extended layout.
			/// </summary>
			internal int cbSize = Marshal.SizeOf(typeof(MONITORINFOEX));
			public RECT rcMonitor = new RECT();
			public RECT rcWork = new RECT();
			public int dwFlags = 0;
			/// <summary>
			/// The device name is fixed at 32 chars to match the Win32 struct.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public char[] szDevice = new char[32];
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern bool GetMonitorInfo(HandleRef hmonitor, [In, Out] MONITORINFOEX info);

		[DllImport("user32.dll", ExactSpelling = true)]
		public static extern bool EnumDisplayMonitors(HandleRef hdc, COMRECT rcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);
	}
}
