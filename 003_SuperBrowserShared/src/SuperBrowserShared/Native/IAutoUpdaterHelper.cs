using System;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Native
{
    /// <summary>
    /// 更新器助手接口 (implemented by SuperBrowser.Helper.AutoUpdaterHelper)
    /// </summary>
    public interface IAutoUpdaterHelper
    {
        void OnInit();

        /// <summary>
        /// callback receives an int result when the check completes.
        /// </summary>
        void CheckNewVersion(bool isAuto, Action<int> callback = null, bool isNeedUpdate = false);

        JArray GetUpdateInfos();

        /// <summary>
        /// Same shape as AutoUpdaterModel.Update: action gets a status and a progress value as the
        /// upgrade runs.
        /// </summary>
        bool UpdateVersion(string version, Action<int, double> action);
    }
}
