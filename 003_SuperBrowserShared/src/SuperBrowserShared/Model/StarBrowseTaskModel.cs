using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    public static class StarBrowseTaskModel
    {
        /// <summary>
        /// The workbench opens under the fixed "workbench" user-data folder, flagged as the default
        /// path rather than a per-profile one.
        /// </summary>
        public static StarBrowseInfo CreateWorkbenchStarInfo(string url)
        {
            return new StarBrowseInfo(url) { UserDataPath = "workbench", UserDataPathIsDef = true };
        }
    }
}
