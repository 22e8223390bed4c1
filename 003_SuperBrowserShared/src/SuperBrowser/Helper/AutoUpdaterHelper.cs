using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using WinSuperBrowserShared.Model.Updater;
using SuperBrowserShared.Native;

namespace SuperBrowser.Helper
{
    public class AutoUpdaterHelper :IAutoUpdaterHelper
    {

        /// <summary>
        /// Holds the update list of the last check and starts the updater.
        /// </summary>
        AutoUpdaterModel autoUpdater = new AutoUpdaterModel();



        public void OnInit()
        {
            // Nothing more to set up: the model is made with the helper.
        }
        /// <summary>
        /// Fetches the update list in the background and calls back with the number of versions it offers
        /// (-1 when it can't be had); with isNeedUpdate the first one is started at once.
        /// </summary>
        public void CheckNewVersion(bool isAuto, Action<int> callback = null, bool isNeedUpdate = false)
        {
            Task.Run(() =>
            {
                int count = autoUpdater.LoadUpdateInfos();
                if (isNeedUpdate && count > 0) UpdateVersion((string)autoUpdater.UpdateInfos[0]["Version"], null);
                callback?.Invoke(count);
            });
        }

        public JArray GetUpdateInfos()
        {
            // Null until a check has fetched the update list.
            return autoUpdater.UpdateInfos;
        }
        public bool UpdateVersion(string version, Action<int, double> action)
        {
            // Starts the updater for a version of the list; action gets its status and progress.
            return autoUpdater.Update(version, action);
        }
    }
}
