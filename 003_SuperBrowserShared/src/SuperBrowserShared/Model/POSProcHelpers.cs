using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    public static class POSProcHelpers
    {
        /// <summary>
        /// Every core type gets the same layout; coreType is not consulted.
        /// </summary>
        public static ChromiumPath FindChromiumPath(CoreType coreType)
        {
            return new ChromiumPath();
        }

        /// <summary>
        /// A Chromium core's layout of a profile folder.
        /// </summary>
        public class ChromiumPath
        {
            /// <summary>
            /// Deletes the profile's cache folders; with all, its whole Default folder.
            /// </summary>
            public void DeleteUserData(BrowserProgress.BrowserProfile profile, string appPath, bool all = false, bool a = false, bool b = false, bool c = false)
            {
                // The profile's UserDataPath must be set, because Path.Combine throws on null.
                string dir = Path.Combine(profile.StarBrowseInfo.UserDataPath, "Default");
                if (all)
                {
                    // Removing Default also removes the cache folders inside it, so there is
                    // nothing left to do.
                    FileHelpers.DeleteDirectory(dir);
                    return;
                }

                // Only these three cache folders go. Everything else in Default stays.
                foreach (string name in new[] { "Cache", "Code Cache", "GPUCache" })
                {
                    FileHelpers.DeleteDirectory(Path.Combine(dir, name));
                }
            }
        }
    }
}
