using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Window messages to the browsers' windows (Windows only: user32).
    /// </summary>
    public static class WindowManageModel
    {
        /// <summary>
        /// Each call names its target window by that window's native handle.
        /// </summary>
        public static void SendMessageToClient(IntPtr handle, ChildMsg msg)
        {
        }

        public static void SetPrintAlert(IntPtr handle, bool status)
        {
        }

        public static void SetUseFlagForFormOnPowerBar(IntPtr handle, string flag)
        {
        }
    }
}
