using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using WinSuperBrowserShared.Model;
using Newtonsoft.Json;
using SuperBrowserShared.Native;
using WinSuperBrowserShared.Model.Setting;
using SuperBrowser.Global;
using SuperBrowserCommonShared.IPC;
using WinSuperBrowserShared.Util;
using SuperBrowserShared;

namespace SuperBrowser.Helper
{
    /// <summary>
    /// Every statistics hook is accepted and discarded, so events reach no server and calls have no
    /// side effects.
    /// </summary>
    public class SensorsAnalysisHelper : IStatisticsAnalysisHelper
    {

        /// <summary>
        /// Static lock and flag are shared by all instances but never read or written by the shown
        /// members.
        /// </summary>
        static object loc = new object();
        static bool isInit = false;

        public SensorsAnalysisHelper()
        {
        }

        /// <summary>
        /// Null means no client properties, so callers adding them to an event must check for null.
        /// </summary>
        public JObject GetClientProperties()
        {
            return null;
        }

        public string GetServerUrl(string project)
        {
            // No URL is built for any project, so any request needing one must handle null.
            return null;
        }

        public string GetDeviceId()
        {
            // No device ID is available, so callers must not rely on a stable identifier.
            return null;
        }

        public void OnEnterApp()
        {
        }

        public void OnEnterBrowser(string browserID)
        {
        }

        public void OnExitApp()
        {
        }

        public void OnExitBrowser(string browserID)
        {
        }

        public void RecordBKMKCkAppCentreEvent()
        {
        }

        public void RecordCkBookmarkEvent(string browserID, JObject recommendBkmk)
        {
        }

        public void RecordCountEvent(string key, JObject data)
        {
        }
        public void RecordEndTimeEvent(string key, string tag, JObject data, string browserId)
        {
        }

        public void RecordEnterPageEvent(string key, string tag, JObject data, string browserId)
        {
        }

        /// <summary>
        /// Exceptions and their data are dropped, whether or not they were unhandled.
        /// </summary>
        public void RecordException(string msg, bool unhandled, Dictionary<string, string> data)
        {
        }

        public void RecordExitPageEvent(string key, string tag, string browserId)
        {
        }

        /// <summary>
        /// Start and end calls are not paired, so requestKey needs no matching start call.
        /// </summary>
        public void RecordHttpRequestEndEvent(string requestKey, string url, string statusCode, string originalPostData)
        {
        }

        public void RecordHttpRequestStartEvent(string key)
        {
        }

        public void RecordStartTimeEvent(string key, string tag, string browserId)
        {
        }

        /// <summary>
        /// The channel ID and type are not stored, so they never appear in later events.
        /// </summary>
        public void SetChannelId(string channelId, string channelType)
        {
        }
    }
}
