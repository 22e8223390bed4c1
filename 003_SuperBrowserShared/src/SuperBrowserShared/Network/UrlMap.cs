using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// The client's built-in service addresses. The code holds none of the vendor's
    /// addresses, so the defaults are empty: an address comes from the local config file
    /// (sysconfig.cfg) or the server config that ServerApiConfig merges in.
    /// </summary>
    public static class UrlMap
    {
        public const string APPBEHAVER2_URL = "";
        public const string ASSETS_DOMAIN_CONFIG = "";
        public const string DEFAULT_ANALYSIS_API_URL = "";
        public const string DEFAULT_APKDOWN_API_URL = "";
        public const string DEFAULT_BBL_API_URL = "";
        public const string DEFAULT_BBL_API_URL2 = "";
        public const string DEFAULT_BBL_API_URL3 = "";
        public const string DEFAULT_BLACKCOLL_URL = "";
        public const string DEFAULT_BLACKLIST_API_URL = "";
        public const string DEFAULT_BLACKLIST_API_URL2 = "";
        public const string DEFAULT_BROWSER_API_URL = "";
        public const string DEFAULT_CLIENT_UUID_API_URL = "";
        public const string DEFAULT_CLOUD_RPA_API_URL = "";
        public const string DEFAULT_ENANALYSE_URL = "";
        public const string DEFAULT_ENDIST_URL = "";
        public const string DEFAULT_ENLOGRPT_URL = "";
        public const string DEFAULT_ENLOGZIP_URL = "";
        public const string DEFAULT_ENSERVICE_URL = "";
        public const string DEFAULT_ENVRULE_API_URL = "";
        public const string DEFAULT_ENV_RULE_API_URL = "";
        public const string DEFAULT_EVENT_API_URL = "";
        public const string DEFAULT_GROWTH_API_URL = "";
        public const string DEFAULT_HTTPS_URL = "";
        public const string DEFAULT_HTTPS_URL_G = "";
        public const string DEFAULT_HTTP_URL = "";
        public const string DEFAULT_HTTP_URL_G = "";
        public const string DEFAULT_JAR_MANAGE_URL = "";
        public const string DEFAULT_LOGAGENT_API_URL = "";
        public const string DEFAULT_LOGWARN_API_URL = "";
        public const string DEFAULT_OLD_API_URL = "";
        public const string DEFAULT_REMOTE_API_URL = "";
        public const string DEFAULT_REMOTE_DOWNLOAD_URL = "";
        public const string DEFAULT_RMS_API_URL = "";
        public const string DEFAULT_RMS_API_URL2 = "";
        public const string DEFAULT_RMS_API_URL3 = "";
        public const string DEFAULT_RPA_API_URL = "";
        public const string DEFAULT_RPA_SCRIPT_DIR_URL = "";
        public const string DEFAULT_SBBL_POST_API_URL = "";
        public const string DEFAULT_SBBL_SET_STATUS_API_URL = "";
        public const string DEFAULT_SBRIGHT_API_URL = "";
        public const string DEFAULT_SEMS_API_URL = "";
        public const string DEFAULT_SEMS_API_URL_ = "";
        public const string DEFAULT_SSOS_API_URL = "";
        public const string DEFAULT_UNPUNISHAPK_API_URL = "";
        public const string DEFAULT_UNUSEDPUNISH_URL = "";
        public const string DEFAULT_UPDATE_API_URL = "";
        public const string DEFAULT_USER_UPDATE_URL = "";
        public const string DEFAULT_VIPARCH_URL = "";

        /// <summary>
        /// Marks an address that goes through the chosen net line (ServerApiConfig.PackNetLineUrl).
        /// </summary>
        public const string XIANLU_URL = "{XIANLU_URL}";

        public static readonly string[] SPECIAL_SERVICE_DOMAINS = new string[0];

        public static readonly Dictionary<string, string> StandService = new Dictionary<string, string>();

        public const string AllDefaultUrl = "";

        public const bool IsChangeProxyUrl = false;

        /// <summary>
        /// The address with the client's host mapping applied; none is kept, so it stays as it is.
        /// </summary>
        public static string GetUrl(string url)
        {
            return url;
        }

        public static string GetOldUrl()
        {
            return DEFAULT_OLD_API_URL;
        }

        /// <summary>
        /// Scheme and host of the address ("http://host:port"); "" when it has none.
        /// </summary>
        public static string UrlPrefix(string url)
        {
            return Regex.Match(url ?? "", "^[A-Za-z][A-Za-z0-9+.-]*://[^/?#]+").Value;
        }
    }
}
