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
    /// Keeps why a page could not open, for the page (nothing reads it here).
    /// </summary>
    public static class PageHtmlDataStorage
    {
        public static void AddPageHtmlDataStorage(string browserId, string url, string reason, bool success)
        {
        }
    }
}
