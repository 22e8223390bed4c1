using System.Linq;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Endpoints of the COMM service (heartbeats, browsing history, security log, VPS status).
    /// </summary>
    public static class LocalBathUrl
    {
        private static string Base => Global.ServiceUrl(Config.ServerApiConfig.SERVICE_COMM);

        public static string LogonHeatbeat => Base + "/logon/heartbeat/{userid}";

        public static string LogonStoreHeartbeat => Base + "/logon/store/{storeId}/heartbeat";

        public static string LogonStoreHistory => Base + "/logon/{userId}/store/{storeId}/history";

        public static string SecurityAccessLog => Base + "/security/access/log";

        public static string REPORT_VPS_DATA => Base + "/vps/{vps_id}/status";

        /// <summary>
        /// Whether one of these endpoints holds the text.
        /// </summary>
        public static bool isContains(string text)
        {
            return new[] { LogonHeatbeat, LogonStoreHeartbeat, LogonStoreHistory, SecurityAccessLog, REPORT_VPS_DATA }.Any(url => url.Contains(text));
        }
    }
}
