using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Each entry in NEW_SETTING maps a code to itself, so a page's language code equals its key.
    /// </summary>
    public static class NewSettingHelper
    {
        /// <summary>the settings page's language codes</summary>
        public static readonly Newtonsoft.Json.Linq.JObject NEW_SETTING = new Newtonsoft.Json.Linq.JObject
        {
            ["close_auto_clear"] = "close_auto_clear",
            ["close_clear_descriptions"] = "close_clear_descriptions",
            ["close_browser"] = "close_browser",
        };
    }
}
