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
    /// The embedded browser core's start-up (a host, not run here).
    /// </summary>
    public static class CefBootstrap
    {
        public static void Init()
        {
        }
    }
}
