using System;
using System.Runtime.InteropServices;

namespace SuperBrowser.IPC
{
    public static class Win32API
    {
        /// <summary>
        /// Synchronous: blocks until the target window's thread has handled the message.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
