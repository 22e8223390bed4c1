using System;
using System.IO;

namespace SuperBrowserShared.Model
{
    public static class Folder
    {
        /// <summary>
        /// AppData\SuperBrowser\WorkbenchNet: where the browser keeps the gateway's network data.
        /// </summary>
        public static string GetWorkbenchNetPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SuperBrowser", "WorkbenchNet");
        }
    }
}
