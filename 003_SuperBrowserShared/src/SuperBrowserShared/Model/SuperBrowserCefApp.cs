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
    /// The CEF app of the embedded host: brings a browser to the front (a host, not run here).
    /// </summary>
    public static class SuperBrowserCefApp
    {
        public static void awE(int browserId, int duplicate)
        {
        }
    }
}
