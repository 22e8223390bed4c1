/*
 * Turns the application's statistics hooks into analytics events: each hook builds a JSON payload
 * and hands it to the static SensorsAnalysisModel, which also holds client properties shared by
 * every instance. Timed events pair a start call with an end call through a static dictionary
 * keyed by key plus tag, so the two calls may come from different instances. Payload helpers clone
 * the caller's object before adding browser_id or event_duration. The first constructed instance
 * fills the shared client properties, and SetChannelId changes them for events tracked after it.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using WinSuperBrowserShared.Model;
using Newtonsoft.Json;
using SuperBrowserShared.Native;
using SuperBrowser.Model;
using System;
using System.Collections.Concurrent;
using System.Windows.Forms;
using SuperBrowserCommonShared.IPC;
using SuperBrowserShared;

namespace SuperBrowser.Helper
{
    /// <summary>
    /// Statistics hooks: each becomes an event of SensorsAnalysisModel, posted to the analytics address.
    /// </summary>
    public class SensorsAnalysisHelper : IStatisticsAnalysisHelper
    {

        /// <summary>
        /// Guards the one-time fill of the shared properties when instances are built on several
        /// threads at once.
        /// </summary>
        static object loc = new object();
        static bool isInit = false;

        // 计时事件的开始时间：key + tag → 毫秒
        static ConcurrentDictionary<string, long> startTimes = new ConcurrentDictionary<string, long>();

        /// <summary>
        /// The first instance fills the client's properties (platform, version, device, OS, screen).
        /// </summary>
        public SensorsAnalysisHelper()
        {
            lock (loc)
            {
                // Only the first instance gets past here; isInit is static, so later instances
                // leave the properties as they are, including any channel set by SetChannelId.
                if (isInit)
                    return;
                isInit = true;
                var properties = SensorsAnalysisModel.Properties;
                properties.syleza_platform = "windows";
                properties.syleza_version = Application.ProductVersion;
                properties.syleza_product_name = Application.ProductName;
                properties.syleza_client_device_id = GetDeviceId();
                properties.syleza_os01 = Environment.OSVersion.Platform.ToString();
                properties.syleza_os_version01 = Environment.OSVersion.Version.ToString();
                // PrimaryScreen can be null when no display is attached; width and height then
                // fall back to 0.
                properties.syleza_screen_width01 = Screen.PrimaryScreen?.Bounds.Width ?? 0;
                properties.syleza_screen_height01 = Screen.PrimaryScreen?.Bounds.Height ?? 0;
            }
        }

        public JObject GetClientProperties()
        {
            return JObject.FromObject(SensorsAnalysisModel.Properties);
        }

        public string GetServerUrl(string project)
        {
            var url = BaseConfig.SensorsUrl;
            // A base without '?' gets '?project=x' and one that already has a query gets
            // '&project=x'; the project name is escaped, a null project yields 'project=', and a
            // null or empty base returns null.
            return string.IsNullOrEmpty(url) ? null : url + (url.Contains("?") ? "&" : "?") + "project=" + Uri.EscapeDataString(project ?? "");
        }

        public string GetDeviceId()
        {
            return BaseConfig.UUId;
        }

        public void OnEnterApp()
        {
            SensorsAnalysisModel.Track("$AppStart", null);
        }

        public void OnEnterBrowser(string browserID)
        {
            RecordStartTimeEvent("Browser", browserID, browserID);
            SensorsAnalysisModel.Track("EnterBrowser", Data(null, browserID));
        }

        /// <summary>
        /// Records the exit and posts every queued event.
        /// </summary>
        public void OnExitApp()
        {
            SensorsAnalysisModel.Track("$AppEnd", null);
            // Blocks exit for at most 10 seconds while the flush runs; if it takes longer the wait
            // returns false and exit goes on.
            SensorsAnalysisModel.Flush().Wait(10000);
        }

        public void OnExitBrowser(string browserID)
        {
            RecordEndTimeEvent("Browser", browserID, null, browserID);
        }

        public void RecordBKMKCkAppCentreEvent()
        {
            SensorsAnalysisModel.Track("BKMKCkAppCentre", null);
        }

        public void RecordCkBookmarkEvent(string browserID, JObject recommendBkmk)
        {
            SensorsAnalysisModel.Track("CkBookmark", Data(recommendBkmk, browserID));
        }

        public void RecordCountEvent(string key, JObject data)
        {
            SensorsAnalysisModel.Track(key, data);
        }

        /// <summary>
        /// The event gets event_duration: milliseconds since RecordStartTimeEvent with the same key and tag (0 without one).
        /// </summary>
        public void RecordEndTimeEvent(string key, string tag, JObject data, string browserId)
        {
            data = Data(data, browserId);
            // TryRemove consumes the start, so a second end call for the same key and tag reports
            // 0; for example, a start at tick 5000 and an end at tick 7500 give 2500.
            data["event_duration"] = startTimes.TryRemove(key + tag, out var start) ? Environment.TickCount - start : 0;
            SensorsAnalysisModel.Track(key, data);
        }

        public void RecordEnterPageEvent(string key, string tag, JObject data, string browserId)
        {
            RecordStartTimeEvent(key, tag, browserId);
            SensorsAnalysisModel.Track(key, Data(data, browserId));
        }

        public void RecordException(string msg, bool unhandled, Dictionary<string, string> data)
        {
            // The crash reason and unhandled flag are set after the caller's entries, so they
            // override keys of the same names.
            var properties = data == null ? new JObject() : JObject.FromObject(data);
            properties["app_crashed_reason"] = msg;
            properties["unhandled"] = unhandled;
            SensorsAnalysisModel.Track("AppCrashed", properties);
        }

        public void RecordExitPageEvent(string key, string tag, string browserId)
        {
            RecordEndTimeEvent(key, tag, new JObject { ["exit"] = true }, browserId);
        }

        public void RecordHttpRequestEndEvent(string requestKey, string url, string statusCode, string originalPostData)
        {
            RecordEndTimeEvent("HttpRequest", requestKey, new JObject { ["url"] = url, ["status_code"] = statusCode, ["post_data"] = originalPostData }, null);
        }

        public void RecordHttpRequestStartEvent(string key)
        {
            RecordStartTimeEvent("HttpRequest", key, null);
        }

        public void RecordStartTimeEvent(string key, string tag, string browserId)
        {
            // A repeat start for the same key and tag overwrites the earlier time; browserId is
            // not used here.
            startTimes[key + tag] = Environment.TickCount;
        }

        /// <summary>
        /// Later events carry the channel.
        /// </summary>
        public void SetChannelId(string channelId, string channelType)
        {
            SensorsAnalysisModel.Properties.syleza_channel = channelId;
            SensorsAnalysisModel.Properties.syleza_channel_type = channelType;
        }

        private static JObject Data(JObject data, string browserId)
        {
            // Cloning keeps browser_id and event_duration from being written into the caller's
            // object; with a null browserId no browser_id key is added.
            data = data == null ? new JObject() : (JObject)data.DeepClone();
            if (browserId != null)
                data["browser_id"] = browserId;
            return data;
        }
    }
}
