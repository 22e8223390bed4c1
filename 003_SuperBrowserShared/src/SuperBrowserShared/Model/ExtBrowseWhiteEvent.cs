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
    /// Pushes the extension white list to the browsers (none kept here).
    /// </summary>
    public static class ExtBrowseWhiteEvent
    {
        public static void DoSet()
        {
        }
    }
}
