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
    /// Resets a browser's domain black list (none kept here).
    /// </summary>
    public static class DomainBlackEvent
    {
        public static void Reset(int browserId)
        {
        }
    }
}
