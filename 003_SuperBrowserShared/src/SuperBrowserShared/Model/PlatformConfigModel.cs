/*
 * Keeps one shared core configuration: an optional fixed core folder and the executable name,
 * which CefExecuteName trims to "browser".
 */
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public class PlatformConfigModel
    {
        public static PlatformConfigModel Instance { get; } = new PlatformConfigModel();

        /// <summary>a fixed core folder; empty: the installed one under SuperBrowserAppInfo.BrowserCorePath</summary>
        public string DLLPath = "";
        public string WhsCoreExe = "browser.exe";
    }
}
