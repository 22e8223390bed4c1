using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Native
{
    /// <summary>
    /// 数据统计分析助手接口 (implemented by SuperBrowser.Helper.SensorsAnalysisHelper)
    /// </summary>
    public interface IStatisticsAnalysisHelper
    {
        JObject GetClientProperties();

        string GetServerUrl(string project);

        string GetDeviceId();

        void OnEnterApp();

        void OnEnterBrowser(string browserID);

        void OnExitApp();

        void OnExitBrowser(string browserID);

        void RecordBKMKCkAppCentreEvent();

        void RecordCkBookmarkEvent(string browserID, JObject recommendBkmk);

        void RecordCountEvent(string key, JObject data);

        /// <summary>
        /// Takes the same key, tag and browserId parameters as RecordStartTimeEvent, plus a data
        /// object.
        /// </summary>
        void RecordEndTimeEvent(string key, string tag, JObject data, string browserId);

        void RecordEnterPageEvent(string key, string tag, JObject data, string browserId);

        /// <summary>
        /// unhandled marks an exception no handler caught; data carries extra string pairs.
        /// </summary>
        void RecordException(string msg, bool unhandled, Dictionary<string, string> data);

        /// <summary>
        /// Unlike RecordEnterPageEvent, this takes no data object.
        /// </summary>
        void RecordExitPageEvent(string key, string tag, string browserId);

        /// <summary>
        /// Status code and posted data are passed as text.
        /// </summary>
        void RecordHttpRequestEndEvent(string requestKey, string url, string statusCode, string originalPostData);

        void RecordHttpRequestStartEvent(string key);

        void RecordStartTimeEvent(string key, string tag, string browserId);

        void SetChannelId(string channelId, string channelType);
    }
}
