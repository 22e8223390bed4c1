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
    public static class ProgressManager
    {
        /// <summary>
        /// The file sits directly under SuperBrowserAppInfo.Root.
        /// </summary>
        public static string WindowLogPath => Path.Combine(SuperBrowserAppInfo.Root, "window.log");

        public static string CreateDataFileName(string name)
        {
            // Only ".log" is appended, so "abc" becomes "abc.log". No folder is added.
            return name + ".log";
        }
    }
}
