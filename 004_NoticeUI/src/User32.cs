using System;
using System.Runtime.InteropServices;

namespace NoticeUI
{
    /// <summary>
    /// user32：找視窗、送按鍵訊息
    /// </summary>
    public static class User32
    {
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        /// <summary>
        /// The Escape key code, sent as wParam with WM_KEYDOWN and WM_KEYUP.
        /// </summary>
        public const int VK_ESCAPE = 0x1B;

        /// <summary>
        /// Maps to FindWindowW. Passing IntPtr.Zero as the class matches any class, so only the
        /// caption decides.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowByCaption(IntPtr zeroOnly, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
    }
}
