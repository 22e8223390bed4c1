using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Sends one log record to the RPA log server (RPALogAPI.URL) as a form; returns its answer,
    /// or null when there is no address or the send fails.
    /// </summary>
    public static class SgLogSysUtil
    {
        public static string Log(string id, string tag, string action, string msg, string type, string ext, string user, string time, Exception e = null)
        {
            string url = RPALogAPI.URL;
            if (string.IsNullOrEmpty(url))
                return null;
            var form = new NameValueCollection { { "id", id }, { "tag", tag }, { "action", action }, { "msg", msg }, { "type", type },
                { "ext", ext }, { "user", user }, { "time", time }, { "exception", e?.ToString() ?? "" } };
            try
            {
                using (var client = new WebClient())
                    return Encoding.UTF8.GetString(client.UploadValues(url, form));
            }
            catch (WebException ex)
            {
                SgLog.Debug("SgLogSysUtil.Log " + url + ": " + ex.Message);
                return null;
            }
        }
    }
}
