/*
 * Finds the installed browser core lazily and caches the answer. The first GetDataJson call sorts
 * the subfolders of the core path, takes the first one and keeps its folder name. Later calls
 * return the same cached object until Reset clears it. ToolStatusData answers only the "SYAppPath"
 * key and gives an empty string for any other key.
 */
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
    /// <summary>
    /// Which browser core is installed: SYAppPath is the first core folder under SuperBrowserAppInfo.BrowserCorePath.
    /// </summary>
    public static class XToolStatus
    {
        private static ToolStatusData sData;

        public static ToolStatusData GetDataJson()
        {
            if (sData == null)
            {
                // A missing core directory, or one with no subfolders, gives an empty SYAppPath,
                // and that empty value stays cached until Reset is called.
                string dir = Directory.Exists(SuperBrowserAppInfo.BrowserCorePath) ? Directory.GetDirectories(SuperBrowserAppInfo.BrowserCorePath).OrderBy(it => it).FirstOrDefault() : null;
                sData = new ToolStatusData(dir == null ? "" : Path.GetFileName(dir));
            }

            return sData;
        }

        public static void Reset()
        {
            sData = null;
        }

        public class ToolStatusData
        {
            private readonly string syAppPath;

            public ToolStatusData(string syAppPath)
            {
                this.syAppPath = syAppPath;
            }

            public string GetValue(string key)
            {
                return key == "SYAppPath" ? syAppPath : "";
            }
        }
    }
}
