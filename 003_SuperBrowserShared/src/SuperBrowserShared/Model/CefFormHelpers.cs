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
    /// Form history of the browsers (kept by the core).
    /// </summary>
    public static class CefFormHelpers
    {
        public static void ClearFormHistory(string browserId)
        {
        }

        public static void ClearFormHistory(string url, string keepCookie, string keepSid, bool all, int browserId)
        {
        }

        public static void ClearFormHistoryData(string browserId)
        {
        }
    }
}
