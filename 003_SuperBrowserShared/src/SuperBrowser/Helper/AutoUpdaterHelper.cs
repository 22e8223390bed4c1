using Newtonsoft.Json.Linq;
using System;
using WinSuperBrowserShared.Model.Updater;
using WinSuperBrowserShared.Util;
using SuperBrowserShared.Native;

namespace SuperBrowser.Helper
{
    public class AutoUpdaterHelper :IAutoUpdaterHelper
    {

        /// <summary>
        /// Declared but never assigned, so it stays null throughout.
        /// </summary>
        AutoUpdaterModel autoUpdater;



        public void OnInit()
        {
        }
        /// <summary>
        /// The callback is never invoked, so callers waiting on it never get a result.
        /// </summary>
        public void CheckNewVersion(bool isAuto, Action<int> callback = null, bool isNeedUpdate = false)
        {
        }

        public JArray GetUpdateInfos()
        {
            // Null means no update list, so callers must check before iterating.
            return null;
        }
        public bool UpdateVersion(string version, Action<int, double> action)
        {
            // Reports success for any version without calling the progress action.
            return true;
        }
    }
}
