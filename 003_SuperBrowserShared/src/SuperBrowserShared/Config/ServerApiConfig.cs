/*
 * Holds process-wide server configuration and turns a service key into a full request URL.
 * LoadConfigWithChannelFile builds the runtime config in layers: a preset file, then the local
 * user file, then the latest-record file, then channel detection. It also rebuilds the built-in
 * defaults from GetDefaultConfigInfo. GetServerAPIUrl joins a prefix from the prefix table to a
 * per-service path, and can reroute it through the selected network line (GetNetLineUrl,
 * FindNetLineUrl, PackNetLineUrl). TestUrl probes lines and prefixes, and observers hear about
 * line changes. Init must run first, because every lookup reads the static fields it fills.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Model.EnvironmentCheck;
using SuperBrowserShared.Network;
using SuperBrowserShared.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// Every member is static, so all callers share one configuration per process and state changes
    /// made by one caller are seen by all others.
    /// </summary>
    public class ServerApiConfig
    {

        #region 后台服务接口
        /// <summary>
        /// 中转中控服务，主要负责应用更新，文件上传，远程开关，浏览器功能预约
        /// </summary>
        public const string SERVICE_COMM = "COMM";
        /// <summary>
        /// 服务端环境监控服务，提供接口，收集客户端的环境监控数据，以便服务端同步记录数据
        /// </summary>
        public const string SERVICE_SSOS = "SSOS";
        /// <summary>
        /// 应用采集服务，用于收集客户端采集的应用数据
        /// </summary>
        public const string SERVICE_SEMS = "SEMS";
        /// <summary>
        /// 规则发布服务，用于服务端获取最新规则数据
        /// </summary>
        public const string SERVICE_SSMS = "SSMS";
        /// <summary>
        /// 基础状态中控，主要服务于基础状态上报和解封应用
        /// </summary>
        public const string SERVICE_SBBL = "SBBL"; 

        /// <summary>
        /// Service key with no description; LoadConfigWithChannelFile gives it its own
        /// SipNetWorkInfo entry alongside SBAPP, CLOUDRPA, SEMS and SSOS.
        /// </summary>
        public const string SERVICE_RPAD = "RPAD";

        public const string SERVICE_RPAL = "RPAL";
        /// <summary>
        /// 浏览器数据收集服务
        /// </summary>
        public const string SERVICE_SBAPP = "SBAPP";
        /// <summary>
        /// RPA浏览器数据收集服务
        /// </summary>
        public const string SERVICE_RPALOG = "SERVICE_RPALOG";
        /// <summary>
        /// 统一模块日志收集服务
        /// </summary>
        public const string SERVICE_RPAS = "RPAS";
        /// <summary>
        /// RPA增长云服务脚本信息同步服务
        /// </summary>
        public const string SERVICE_QUAVITIX = "QUAVITIX";

        /// <summary>
        /// RPA增长云服务脚本信息同步服务
        /// </summary>
        public const string SERVICE_QUAVITIX_ADMIN = "QUAVITIX_ADMIN";

        /// <summary>
        /// 浏览器推送网关服务
        /// </summary>
        public const string SERVICE_CLOUDRPA = "CLOUDRPA";

        /// <summary>
        /// 脚本推送服务
        /// </summary>
        public const string SERVICE_PUSH = "PUSH";
        #endregion
        #region private
        /// <summary>
        /// Log tag passed to every Tracker call in this class; its text comes from BaseData lookup
        /// 5612, the same lookup used as PUBLIC_URL for both terminalkey entries in the defaults.
        /// </summary>
        private static readonly string TAG = BaseData.GetStringInfo(5612);

        /// <summary>
        /// Observers notified after SetSelectNetLineKey and after each speed test finishes; the
        /// test callbacks iterate a ToArray snapshot, so the list itself can change while they run.
        /// </summary>
        private static readonly List<IServerApiConfigObserver> sObserverList = new List<IServerApiConfigObserver>();
        /// <summary>
        /// Per-line speed results keyed by the line's property name, written by
        /// TestNetLineListSpeed and emptied on every LoadConfigWithChannelFile.
        /// </summary>
        private static readonly Dictionary<string, long> sNetLineSpeedMap = new Dictionary<string, long>();
        /// <summary>
        /// One SipNetWorkInfo per service, recreated on each reload; TestSipLineListSpeed probes
        /// them from an array snapshot taken when the test starts.
        /// </summary>
        private static Dictionary<string, SipNetWorkInfo> sipNetWorkInfos = new Dictionary<string, SipNetWorkInfo>();
        /// <summary>
        /// Serializes reads and writes of the local config file and the assignment of
        /// sCustomConfigInfo; SetLocalConfig calls GetLocalConfig while holding it, which works
        /// because a C# lock can be re-entered by the thread that owns it.
        /// </summary>
        private static readonly object sFileLock = new object();
        //用户自定义配置（用户手工配置的个性化配置，存放到sysconfig.cfg文件中，例如测速线路：SelectNetLineKey）
        private static JObject sCustomConfigInfo = new JObject();

        //运行时配置（包括：内置配置defaultconfig -> sysconfig.cfg -> 服务端配置）
        private static JObject sConfigInfo = new JObject();

        //内置配置（存放到defaultconfig.cfg文件中）
        private static JObject sDefaultConfigInfo = new JObject();
        /// <summary>
        /// Result of timing the built-in default line's test_url in TestNetLineListSpeed; reset to
        /// 0 on reload.
        /// </summary>
        private static long sDefaulNetLineSpeed = 0;
        /// <summary>
        /// Reset to 0 alongside the SIP test flag on every reload.
        /// </summary>
        private static long sDefaulSipLineSpeed = 0;
        /// <summary>
        /// Re-entry guard for TestNetLineListSpeed; while it is true, a second test request returns
        /// at once and SetSelectNetLineKey silently ignores new selections.
        /// </summary>
        private static bool sIsTestingNetLineListSpeed = false;
        /// <summary>
        /// Re-entry guard for TestSipLineListSpeed, cleared when the pool work item has probed
        /// every service.
        /// </summary>
        private static bool sIsTestingSipLineListSpeed = false;
        /// <summary>
        /// Text form of UrlMap.IsChangeProxyUrl captured in LoadJsonToDic; when no stored
        /// apiChangeType row matches it, the stored row is replaced and the matching res_url and
        /// terminalkey entries are dropped from apiKeysDic.
        /// </summary>
        private static string apiIsChange = "";
        /// <summary>
        /// Key to value pairs from the tab-separated lines that GetApiKeys downloads; cleared on
        /// every load, and because TryAdd is used, the first line with a given key wins over later
        /// duplicates.
        /// </summary>
        private static ConcurrentDictionary<string,string> apiKeysDic = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Scraped by regex from the GetApiKeys response, then overridden in LoadJsonToDic when a
        /// downloaded line carries the matching prefix.
        /// </summary>
        private static string apiZip = "";
        /// <summary>
        /// List form of apiZip, split on the '、' character; a missing regex match gives a one-item
        /// list holding an empty string.
        /// </summary>
        private static List<string> apiZips = new List<string>();
        /// <summary>
        /// Scraped from the first GetApiKeys request and later overridden the same way as apiZip.
        /// </summary>
        private static string urlTypeZip = "";
        /// <summary>
        /// List form of urlTypeZip, split on '、'.
        /// </summary>
        private static List<string> urlTypeZips = new List<string>();
        /// <summary>
        /// Initial value compares the output of BaseHttpDecorator.SpecialAESEncryptZlibString for
        /// one lookup string with another lookup string; GetApiKeys recomputes it from the server
        /// response.
        /// </summary>
        private static  bool enableZipData = BaseHttpDecorator.SpecialAESEncryptZlibString(BaseData.GetStringInfo(9246) ?? "", PaddingMode.Zeros) == BaseData.GetStringInfo(73722);
        #endregion

        #region public 
        /// <summary>
        /// 当前选择的测速线路，当删除和修改模块的时候，会自动删除当前选择的测速线路
        /// </summary>
        public static string SelectNetLineKey
        {
            // Read straight from Settings on every access, so no copy of the value is cached here;
            // null when nothing has been stored.
            get
            {
                return Settings.GetValue<string>(Settings.KEY_NET_LINE_KEY, null);
            }
            set
            {
                // Writes through to Settings at once but notifies no observer; SetSelectNetLineKey
                // is the path that also informs observers.
                Settings.SetValue(Settings.KEY_NET_LINE_KEY, value);
            }
        }

        /// <summary>
        /// Same read-through and write-through pattern as SelectNetLineKey, under
        /// Settings.KEY_SIP_LINE_KEY.
        /// </summary>
        public static string SelectSipKey
        {
            get
            {
                return Settings.GetValue<string>(Settings.KEY_SIP_LINE_KEY, null);
            }
            set
            {
                Settings.SetValue(Settings.KEY_SIP_LINE_KEY, value);
            }
        }

        #endregion

        /// <summary>
        /// Compact JSON view of the user config; setting null or an empty string resets it to an
        /// empty object, and invalid JSON makes JObject.Parse throw before the field changes.
        /// </summary>
        private static string CustomConfigInfoStr
        {
            get
            {
                return sCustomConfigInfo?.ToString(Formatting.None);
            }
            set
            {
                sCustomConfigInfo = string.IsNullOrEmpty(value) ? new JObject() : JObject.Parse(value);
            }
        }

        /// <summary>
        /// Plain holder for one key and its list of values; the lower-case property names become
        /// the JSON field names when the object is serialized.
        /// </summary>
        public class ApiKeyModel
        {
            public string key { get; set; }

            public List<string> value { get; set; }
        }

        /// <summary>
        /// Startup entry point; it must run before any URL lookup, because the lookups read
        /// sConfigInfo and sDefaultConfigInfo, which stay empty objects until this has loaded them.
        /// </summary>
        public static void Init()
        {
            // Settings comes first because the config file name and the selected line keys are
            // read through it.
            Settings.Init();

            //初始化默认值为空对象
            sDefaultConfigInfo = new JObject();
            //初始化读取配置文件
            try
            {
                // LoadConfigWithChannelFile also replaces sDefaultConfigInfo, so the empty object
                // set just above only stands in if loading throws.
                sConfigInfo = LoadConfigWithChannelFile();
                // InitConfig can run GetApiUrls, which probes prefixes over the network
                // synchronously on the calling thread before Init starts its background work.
                InitConfig(sConfigInfo);
            }
            catch (Exception e)
            {
                // Load failures are logged and swallowed, leaving sConfigInfo as it was before the
                // failing call so that Init still returns normally.
                Tracker.E(TAG, e);
            }

            // Background work: pick the built-in services flagged IS_SHOW_URL, refresh the API key
            // list, then probe each picked service's prefix with a health-check path.
            new Thread(() =>
            {
                Dictionary<string, long> showUrl = new Dictionary<string, long>();
                // Walks every service entry of the built-in URL table; entries that are not
                // objects are passed over by the pattern match below.
                foreach (KeyValuePair<string, JToken> keyValuePair in ServerApiConfig.sDefaultConfigInfo.GetValue(Settings.KEY_API_URL_CONFIG, new JObject()) as JObject)
                {
                    if(keyValuePair.Value is JObject urlConfig)
                    {
                        if (urlConfig.GetValue("IS_SHOW_URL", false))
                        {
                            // -3 marks a service selected for probing but not yet measured; a
                            // later negative probe result leaves that mark in place.
                            showUrl[keyValuePair.Key] = -3;
                        }
                    }
                    
                }
                // Downloads the key list for the url type "all" with no extra headers; the
                // returned rows are dropped here, and the call is made for its side effects on
                // apiKeysDic and the zip fields.
                GetApiKeys(SuperBrowserShared.Network.UrlMap.GetUrl(Network.UrlMap.DEFAULT_OLD_API_URL), new string[][] { },"all");
                // ToList copies the keys first because the loop writes to showUrl, and changing a
                // Dictionary while enumerating its Keys throws InvalidOperationException.
                foreach (var itemKey in showUrl.Keys.ToList())
                {
                    try
                    {
                        // The service key itself is used to look up the prefix table (empty when
                        // missing). Index 3 makes TestUrl try a ping before any HEAD request.
                        var ret = TestUrl(GetApiPreUrlInfo().GetValue(itemKey, "")+"/keyserver/health/check", 3, -1);
                        // Every failure code from TestUrl is negative (-1, -2, -4, -100), so only
                        // a real measurement is recorded.
                        if (ret < 0)
                        {
                            continue;
                        }
                        showUrl[itemKey] = ret;
                    }
                    catch (Exception e2) {};
                }
            })
            {
                // A background thread does not keep the process alive at exit.
                IsBackground = true,
            }.Start();
        }

        /// <summary>
        /// List.Contains compares with Equals, so an observer equal to one already registered is
        /// not added twice.
        /// </summary>
        public static void AddObserver(IServerApiConfigObserver observer)
        {
            if (!sObserverList.Contains(observer))
            {
                sObserverList.Add(observer);
            }
        }

        /// <summary>
        /// Removing an observer that was never added is a no-op.
        /// </summary>
        public static void RemoveObserver(IServerApiConfigObserver observer)
        {
            if (sObserverList.Contains(observer))
            {
                sObserverList.Remove(observer);
            }
        }
        /// <summary>
        /// 对外获取API接口service
        /// </summary>
        /// <param name="key"></param>
        /// <param name="notSelectNetLine"></param>
        /// <param name="oldUrl"></param>
        /// <returns></returns>
        public static string GetServerAPIUrl(string key, bool notSelectNetLine = false, string oldUrl = null)
        {
            //如果key为空则返回null
            if (string.IsNullOrEmpty(key))
            {
                // A null or empty key is returned unchanged, so null stays null and "" stays "".
                return key;
            }
            // The built-in entry for the key is read first; a missing entry becomes an empty
            // object so the following PUBLIC_URL reads fall back to their defaults.
            JObject defaultValue = sDefaultConfigInfo.GetValue<JObject>(Settings.KEY_API_URL_CONFIG,null)?.GetValue(key) as JObject;
            if(defaultValue == null)
            {
                defaultValue = new JObject();
            }
            // The runtime entry for the same key; when it has a PUBLIC_URL, that value overrides
            // the built-in one.
            JObject configInfo = sConfigInfo.GetValue<JObject>(Settings.KEY_API_URL_CONFIG, null)?.GetValue(key) as JObject;
            if (configInfo == null)
            {
                configInfo = new JObject();
            }
            // Built-in path, "" when absent; it also serves as the fallback when the runtime
            // config has no PUBLIC_URL for the key.
            string defaultUrl = defaultValue.GetValue<string>("PUBLIC_URL", "");
            //从服务器配置文件中获取URL
            string configUrl = configInfo.GetValue<string>("PUBLIC_URL", defaultUrl);
       
            //替换DNS
            configUrl = UrlMap.GetUrl(configUrl);

            //如果是走线路选择的接口，则自动通过配置的测速线路修改URl
            if (!notSelectNetLine)
            {
                // The built-in URL is checked for the XIANLU_URL placeholder before the runtime
                // one, and it is passed without the UrlMap mapping, with a null line key so the
                // stored selection is used.
                if (defaultUrl.Contains(UrlMap.XIANLU_URL))
                {
                    return PackNetLineUrl(defaultUrl, null, oldUrl: oldUrl);
                }
                if (configUrl.Contains(UrlMap.XIANLU_URL))
                {
                    // The runtime URL reaches here only when the built-in one has no placeholder,
                    // and it is passed after UrlMap.GetUrl has mapped it.
                    return PackNetLineUrl(configUrl, oldUrl: oldUrl);
                }
            }
            // The prefix key is the text before the first '['; for example "res_url[2]" gives
            // "res_url", and a key with no '[' is used whole.
            string apiPre = key.Split('[')[0];
            // A missing prefix gives a null token, which the string concatenation treats as empty,
            // so the result is the bare path.
            return GetApiPreUrlInfo().GetValue(apiPre) + configUrl;
        }
        /// <summary>
        /// 对外获取API接口 不处理线路
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetServerAPIUrlNoNetLine(string key)
        {
            // Same resolution as GetServerAPIUrl without the line rerouting; PackNetLineUrl uses
            // it for the relay prefixes so that building them does not route them through a line
            // as well.
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            // Built-in entry for the key, replaced by an empty object when missing.
            JObject defaultValue = sDefaultConfigInfo.GetValue<JObject>(Settings.KEY_API_URL_CONFIG,null)?.GetValue(key) as JObject;
            if (defaultValue == null)
            {
                defaultValue = new JObject();
            }
            // Runtime entry for the key; its PUBLIC_URL wins over the built-in one.
            JObject configInfo = sConfigInfo.GetValue<JObject>(Settings.KEY_API_URL_CONFIG, null)?.GetValue(key) as JObject;
            if (configInfo == null)
            {
                configInfo = new JObject();
            }
            // Built-in path, "" when absent, used as the fallback for the runtime lookup below.
            string defaultUrl = defaultValue.GetValue<string>("PUBLIC_URL", "");
            //从服务器配置文件中获取URL
            string configUrl = configInfo.GetValue<string>("PUBLIC_URL", defaultUrl);
            //替换DNS
            configUrl = UrlMap.GetUrl(configUrl);
            // Example: key "terminalkey[1]" looks up prefix "terminalkey" and appends the mapped
            // path to it.
            string apiPre = key.Split('[')[0];
            return GetApiPreUrlInfo().GetValue(apiPre) + configUrl;
        }

        /// <summary>
        /// Swaps the XIANLU_URL placeholder for the chosen line's base plus the testspeed redirect
        /// path, then wraps the result again through the res_url[1] and res_url[2] relay prefixes
        /// depending on its length.
        /// </summary>
        public static string PackNetLineUrl(string url,string selectNetLineKey =null, string oldUrl =null)
        {
            // A null selectNetLineKey makes GetNetLineUrl fall back to the stored
            // SelectNetLineKey.
            string netLineUrl = GetNetLineUrl(selectNetLineKey, oldUrl: oldUrl);
            // With no usable line URL, the input is returned untouched, placeholder included.
            if (!string.IsNullOrEmpty(netLineUrl))
            {
                // Every occurrence of the placeholder is replaced, each one with the same line
                // base.
                url = url.Replace(UrlMap.XIANLU_URL, netLineUrl+"/ssos/testspeed?to=");
                // Example: a 300-character result is at most 512, so it gains the res_url[1]
                // prefix; the new length is still at most 2048, so it then gains the res_url[2]
                // prefix as well.
                if(url.Length <= 512)
                {
                    // The URL is appended as the to= value without any encoding.
                    url = GetServerAPIUrlNoNetLine("res_url[1]") + "/ssos/testspeed?to=" + url; 
                }
                // This check reads the length after the previous wrap, so one URL can be wrapped
                // twice.
                if (url.Length <= 2048)
                {
                    url = GetServerAPIUrlNoNetLine("res_url[2]") + "/ssos/testspeed?to=" + url;
                }
            }
            // Also reached when no line URL was found, in which case the input comes back
            // unchanged.
            return url;
        }


        /// <summary>
        /// 获取线路列表 封装返回code中为1的列表
        /// </summary>
        /// <returns></returns>
        public static JObject GetNetLineInfo()
        {
            // Returns the LINE_LIST object of the runtime net line section, or null when either
            // level is missing or is not an object; the object returned is the live one, and
            // GetNetLineUrl writes normalized values back into it.
            if (sConfigInfo[Settings.KEY_NET_LINE_CONFIG] is JObject && ((JObject)sConfigInfo[Settings.KEY_NET_LINE_CONFIG])[Settings.KEY_LINE_LIST] is JObject)
            {
                return (JObject)((JObject)sConfigInfo[Settings.KEY_NET_LINE_CONFIG])[Settings.KEY_LINE_LIST];
            }
            return null;
        }
        /// <summary>
        /// 获取线路列表 封装返回code中为1的列表
        /// </summary>
        /// <returns></returns>
        public static JObject GetSipLineInfo()
        {
            // Same lookup under the SIP section; null when either level is absent or not an
            // object.
            if (sConfigInfo[Settings.KEY_SIP_CONFIG] is JObject && ((JObject)sConfigInfo[Settings.KEY_SIP_CONFIG])[Settings.KEY_LINE_LIST] is JObject)
            {
                return (JObject)((JObject)sConfigInfo[Settings.KEY_SIP_CONFIG])[Settings.KEY_LINE_LIST];
            }
            return null;
        }

        public static void SetSelectNetLineKey(string key)
        {
            // Selections made during a net line speed test are dropped without notice.
            if (sIsTestingNetLineListSpeed)
            {
                return;
            }
            // The value is stored before observers are called, so an observer reading
            // SelectNetLineKey already sees the new value.
            Settings.SetValue(Settings.KEY_NET_LINE_KEY, key);
            // Observers run synchronously on the caller's thread and walk the live list.
            foreach (IServerApiConfigObserver observer in sObserverList)
            {
                observer.OnNotifyNetLineKeyChange(key);
            }
        }
        /// <summary>
        /// 获取管理端服务URL
        /// </summary>
        /// <returns></returns>
        public static string GetGrowthAdminUrl()
        {
            // Resolves the growth admin service with line rerouting, then passes the result
            // through UrlMap.GetUrl once more.
            return UrlMap.GetUrl(GetServerAPIUrl(SERVICE_QUAVITIX_ADMIN));
        }

        public static string GetAdminUrl()
        {
            // Reads the "admin" entry of the prefix table; null when it is missing, and that null
            // is passed on to UrlMap.GetUrl.
            return UrlMap.GetUrl(GetApiPreUrlInfo().GetValue<string>("admin", null));
        }

        public static void SetCustomApiPreUrl(string tag, string url)
        {
            lock (sFileLock)
            {
                // This is the same object as sCustomConfigInfo, not a copy, so the edits below
                // change the in-memory user config directly.
                JObject tempInfo = sCustomConfigInfo;
                // Creates the prefix section on first use.
                JObject tempConfigApiUrl = tempInfo.GetValue<JObject>(Settings.KEY_API_URL_PRE_CONFIG, null);
                if (tempConfigApiUrl == null)
                {
                    tempConfigApiUrl = new JObject();
                    tempInfo[Settings.KEY_API_URL_PRE_CONFIG] = tempConfigApiUrl;
                }
                // The change reaches sConfigInfo and GetApiPreUrlInfo only after the next
                // LoadConfigWithChannelFile, which merges the local file into the runtime config.
                tempConfigApiUrl[tag] = url;
                // SetLocalConfig re-enters sFileLock, which this thread already holds.
                SetLocalConfig(tempInfo);
            }
        }

        public static JObject GetApiPreUrlInfo()
        {
            // Null when the runtime config has no prefix section; the URL builders index into it
            // directly.
            return sConfigInfo.GetValue<JObject>(Settings.KEY_API_URL_PRE_CONFIG, null);
        }

        /// <summary>
        /// Picks the base URL of a network line: either the stored or passed line, or the first
        /// line that can give a URL, with lines named with "M" preferred.
        /// </summary>
        public static string GetNetLineUrl(string selectNetLineKey = null,string oldUrl =null)
        {
            // The bill type as text, for example 0 gives "0", chooses the nested group
            // "M"+billType whose lines come first in the fallback order.
            string billType = GlobalVarManager.GetInt(GlobalVarManager.BILL_TYPE,0)+"";
            // With no oldUrl, or an oldUrl equal to the old base host without its scheme, billType
            // is cleared so only the plain "M" group is used.
            if (oldUrl == null|| oldUrl== UrlMap.GetOldUrl().Replace("http://", "").Replace("https://", ""))
            {
                billType = ""; 
            }

            // This branch checks the stored selection, not the selectNetLineKey argument; with
            // nothing stored, it scans the lines in order and returns the first URL found.
            if (string.IsNullOrEmpty(SelectNetLineKey))
            {
                if(GetNetLineInfo() != null)
                {
                    // First pass: only line names starting with "M".
                    foreach (KeyValuePair<string, JToken> r2 in GetNetLineInfo())
                    {

                        // Lines named with "M" are tried before any others.
                        if (r2.Key.StartsWith("M"))
                        {
                            // An empty key is passed; oldUrl is passed through, which when set
                            // makes FindNetLineUrl skip the direct host mapping.
                            string result2 = FindNetLineUrl(r2, "", oldUrl);
                            if (result2 != null)
                            {
                                return result2;
                            }
                        }
                    }
                    // Second pass: the remaining lines, in their JSON order.
                    foreach(KeyValuePair<string,JToken> r2 in GetNetLineInfo())
                    {

                        if (!r2.Key.StartsWith("M"))
                        {
                            string result2 = FindNetLineUrl(r2, "", oldUrl);
                            if (result2 != null)
                            {
                                return result2;
                            }
                        }
                    }
                }
                // Null when there is no line list or no line gives a URL; PackNetLineUrl then
                // leaves its input unchanged.
                return null;
            }
            // An explicit key takes priority over the stored one; an unknown key gives null, and a
            // fallback line is chosen below.
            JObject netLineInfo = GetNetLineInfo()?.GetValue<JObject>(selectNetLineKey ?? SelectNetLineKey, null);
            #region 处理校验码，增长云网关采用caldetrowg
            // Normalizes the selected line's caldetrowg in place: APPID matches are replaced by
            // the app key, "oss_domain_index=4" is removed, and one trailing slash is trimmed. The
            // result is written back into the live config.
            if(netLineInfo!= null && netLineInfo.HasValue("caldetrowg"))
            {
                string caldetrowg = netLineInfo["caldetrowg"].ToString();
                caldetrowg = IdCardInfoExtractor.RegexReplaceByMatch(caldetrowg
                    , IdCardInfoExtractor.APPID
                    , () => { return UnionConfig.GetAppkey(); })
                    .Replace("oss_domain_index=4", "");
                // Only one slash is trimmed; "x//" becomes "x/".
                if (caldetrowg.EndsWith("/"))
                {
                    caldetrowg = caldetrowg.Substring(0,caldetrowg.Length-1);
                }
                // The write-back means later FindNetLineUrl calls on this line read the
                // already-normalized value.
                netLineInfo["caldetrowg"] = caldetrowg;
            }
            #endregion

            // Ordered fallback list: the lines inside "M"+billType, then the lines inside "M",
            // then the top-level lines whose names do not start with "M".
            JObject netLineList= new JObject();
            if(GetNetLineInfo()!=null)
            {
                // Reads the lines nested under the group object; a missing group contributes
                // nothing.
                GetNetLineInfo().GetValue("M"+billType, new JObject()).ToList<KeyValuePair<string, JToken>>().ForEach(it =>
                {
                    netLineList.Add(it.Key, it.Value);
                    return;
                });
                GetNetLineInfo().GetValue("M", new JObject()).ToList<KeyValuePair<string, JToken>>().ForEach(it =>
                {
                    netLineList.Add(it.Key, it.Value);
                    return;
                });

                // Top-level entries whose names start with "M" are left out here, because they are
                // the group objects read above.
                GetNetLineInfo().ToList<KeyValuePair<string, JToken>>().ForEach(it =>
                {
                    if (!it.Key.StartsWith("M"))
                    {
                        netLineList.Add(it.Key, it.Value);
                    }
                    return;
                });
            }
  

            // With no selected line, the first entry of the fallback list is used; when that list
            // is empty, an empty object remains and no URL comes from it.
            if (netLineInfo == null)
            {
                netLineInfo = new JObject();
                foreach (var item in netLineList)
                {
                    netLineInfo = item.Value as JObject;
                    break;
                }
            }
            // Passing a JObject makes FindNetLineUrl read the line itself, not a key/value pair.
            string netLineUrl = FindNetLineUrl(netLineInfo, selectNetLineKey, oldUrl);
            if (netLineUrl != null)
            {
                return netLineUrl;
            }
            // Fallback: the first line in the ordered list that gives a URL is used.
            foreach (KeyValuePair<string, JToken> it in netLineList)
            {
                netLineUrl = FindNetLineUrl(it, selectNetLineKey, oldUrl);
                if (netLineUrl != null)
                {
                    // The property setter stores the new key without notifying observers.
                    SelectNetLineKey=it.Key;
                    return netLineUrl;
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts a key/value pair, a list of pairs or a JObject. A string stored under the old
        /// base host (without scheme) is returned as is, but only when oldUrl is null. Otherwise
        /// the caldetrowg gateway is returned with its app id filled in, or null when there is
        /// none.
        /// </summary>
        private static string FindNetLineUrl(object netLineList, object itemKey,string oldUrl =null)
        {
            JValue value = null;
            JObject itemValue = null;
            if (netLineList is KeyValuePair<string, JToken>)
            {
                value = (((KeyValuePair<string, JToken>)netLineList).Value as JObject)[UrlMap.GetOldUrl().Replace("http://","").Replace("https://", "")] as JValue;
                itemValue = (((KeyValuePair<string, JToken>)netLineList).Value as JObject);
            }
            else if (netLineList is IList<KeyValuePair<string, JToken>>)
            {
                // List form: a null key picks the first pair; a key present in the list picks that
                // pair.
                IList<KeyValuePair<string, JToken>> lisNetLineList = (IList<KeyValuePair<string, JToken>>)netLineList;
                if (itemKey == null)
                {
                    if (lisNetLineList.Count > 0)
                    {

                        // The recursion does not pass oldUrl, so the direct host mapping stays
                        // allowed for the chosen pair.
                        return FindNetLineUrl(lisNetLineList[0],"");
                    }

                    else
                    {
                        return null;
                    }
                }
                else if (lisNetLineList.Any(it => object.Equals(it.Key, itemKey)))
                {
                    // The Any check above guarantees that Single finds at least one matching pair.
                    return FindNetLineUrl(lisNetLineList.Single(it => object.Equals(it.Key, itemKey)), itemKey);
                }
            }
            else if(netLineList is JObject)
            {
                // Same host lookup as the pair case, reading the line object directly.
                value = ((JObject)netLineList)[UrlMap.GetOldUrl().Replace("http://","").Replace("https://", "")] as JValue;
                itemValue = ((JObject)netLineList);
            }

            // When the caller passes an old URL, the direct host mapping is ignored, so only the
            // gateway value can be returned.
            if (oldUrl != null)
            {
                value = null;
            }
            // Only a string counts; for example, a line mapping the old host to a replacement base
            // returns that base verbatim.
            if(value != null && value.Type == JTokenType.String)
            {
                return value.ToString();
            }
            // Unlike GetNetLineUrl, this leaves "oss_domain_index=4" in place and does not write
            // the result back into the line.
            if(itemValue.HasValue("caldetrowg"))
            {
                string caldetrowg = itemValue["caldetrowg"].ToString();
                // The app id placeholder is replaced with UnionConfig.GetAppkey(), which is called
                // only when the regex finds a match.
                caldetrowg = IdCardInfoExtractor.RegexReplaceByMatch(caldetrowg
                    , IdCardInfoExtractor.APPID
                    , () => { return UnionConfig.GetAppkey(); });
                // One trailing slash is removed so that callers can append a path starting with
                // '/'.
                if (caldetrowg.EndsWith("/"))
                {
                    caldetrowg = caldetrowg.Substring(0, caldetrowg.Length - 1);
                }
                return caldetrowg;
            }
            // Reached when the line has neither a usable host mapping nor a gateway.
            return null;
        }

        private static void InitConfig(JObject configInfo)
        {
            // The network type is reset to -1 before anything else, even when no config is given.
            Settings.SetNetWorkType(-1);
            //如果配置文件为空则忽略
            if (configInfo == null)
            {
                return;
            }
            //API配置，选择url服务接口目前在这之上
            if (configInfo[Settings.KEY_API_URL_PRE_CONFIG] is JObject)
            {
                // The reachable prefixes returned by GetApiUrls are discarded; the call is made
                // for its probing and for the res_url section it creates.
                GetApiUrls();
            }
        }

        /// <summary>
        /// Builds the runtime config without assigning it: Init stores the returned object in
        /// sConfigInfo. Sources are applied in order (preset file, local user file, latest-record
        /// sections, channel detection), and later sources win. The built-in defaults and all
        /// speed-test state are reset along the way.
        /// </summary>
        public static JObject LoadConfigWithChannelFile()
        {
            // Rebuilt from code on every call, so server data merged into it earlier by
            // GetNetConfig is lost here.
            sDefaultConfigInfo = GetDefaultConfigInfo();
            // Clears the test flags too, so a test still running from before no longer blocks a
            // new one.
            sIsTestingNetLineListSpeed = false;
            sNetLineSpeedMap.Clear();
            sDefaulNetLineSpeed = 0;

            sIsTestingSipLineListSpeed = false;
            sDefaulSipLineSpeed = 0;
            // Cleared before the Adds below, because Dictionary.Add throws on a duplicate key.
            sipNetWorkInfos.Clear();

            // Five services get a fresh SipNetWorkInfo each; TestSipLineListSpeed probes exactly
            // these.
            sipNetWorkInfos.Add(ServerApiConfig.SERVICE_SBAPP, new SipNetWorkInfo(ServerApiConfig.SERVICE_SBAPP));
            sipNetWorkInfos.Add(ServerApiConfig.SERVICE_CLOUDRPA, new SipNetWorkInfo(ServerApiConfig.SERVICE_CLOUDRPA));
            sipNetWorkInfos.Add(ServerApiConfig.SERVICE_SEMS, new SipNetWorkInfo(ServerApiConfig.SERVICE_SEMS));
            sipNetWorkInfos.Add(ServerApiConfig.SERVICE_RPAD, new SipNetWorkInfo(ServerApiConfig.SERVICE_RPAD));
            sipNetWorkInfos.Add(ServerApiConfig.SERVICE_SSOS, new SipNetWorkInfo(ServerApiConfig.SERVICE_SSOS));
            //渠道主机名，优先通过渠道管理的channel_list文件读取。
            string hostNameTemp = DeviceManager.GetSysQD();
            // When the first read gives nothing, the same call is made once more inside a try, so
            // that a throw there is only logged.
            if (string.IsNullOrEmpty(hostNameTemp))
            {
                try
                {
                    hostNameTemp = (string)DeviceManager.GetSysQD();
                }
                catch (Exception ex)
                {
                    Tracker.D(TAG, ex.ToString());
                }
            }

            //在初始化用户本地配置之前，执行系统预配置操作，通过文件或者渠道号等设置初始值
            string configFileName = GetConfigFileName();
            // When the bare file name gives no config, the name with the CONFIG_FILE_TYPE suffix
            // is tried.
            ConfigStorge configStorge = new ConfigStorge(configFileName);
            if (configStorge.ConfigInfo == null)
            {
                configStorge = new ConfigStorge(configFileName + ConfigStorge.CONFIG_FILE_TYPE);
            }
            // An empty object when neither file gave a config.
            JObject tempConfigInfo = configStorge.ConfigInfo ?? new JObject();
            // The local user file is merged over the preset. Arrays are replaced as a whole and
            // explicit nulls overwrite: preset {"a":[1,2]} with local {"a":[3]} gives [3].
            // GetLocalConfig also refreshes sCustomConfigInfo as it reads.
            tempConfigInfo.Merge(GetLocalConfig(), new JsonMergeSettings
            {
                MergeArrayHandling = MergeArrayHandling.Replace,
                MergeNullValueHandling = MergeNullValueHandling.Merge
            });
            
            #region 加载最新的数据
            try
            {
                // The latest-record file holds three sections, merged in the order sysconfig,
                // custom, unioninfo, so a key set in unioninfo beats the same key in sysconfig.
                ConfigStorge latestRecord = new ConfigStorge(configFileName + ConfigStorge.CONFIG_FILE_TYPE_TM_LATEST);
                if(latestRecord.ConfigInfo != null)
                {
                    // A missing section comes back as null, and JObject.Merge skips content that
                    // is not an object.
                    tempConfigInfo.Merge(latestRecord.ConfigInfo?.GetValue<JObject>("sysconfig", null), new JsonMergeSettings
                    {
                        MergeArrayHandling = MergeArrayHandling.Replace,
                        MergeNullValueHandling = MergeNullValueHandling.Merge
                    }) ;
                    tempConfigInfo.Merge(latestRecord.ConfigInfo?.GetValue<JObject>("custom", null), new JsonMergeSettings
                    {
                        MergeArrayHandling = MergeArrayHandling.Replace,
                        MergeNullValueHandling = MergeNullValueHandling.Merge
                    });
                    tempConfigInfo.Merge(latestRecord.ConfigInfo?.GetValue<JObject>("unioninfo", null), new JsonMergeSettings
                    {
                        MergeArrayHandling = MergeArrayHandling.Replace,
                        MergeNullValueHandling = MergeNullValueHandling.Merge
                    });
                }
                else
                {
                    // Only logs when no latest record was found; the config built so far is kept.
                    Tracker.D("MM", "latestRecord" + latestRecord.ConfigInfo);
                }
              
            }
            catch (Exception e)
            {
                Tracker.E(TAG, e);
            }

            #endregion


            // Channel detection: with a host name, the channel comes from that name, or from the
            // stored disk-channel list when the name gives the special channel literal below.
            if (!string.IsNullOrEmpty(hostNameTemp))
            {
                // Marked as coming from a file; the branches below can change this to system or
                // disk.
                tempConfigInfo[Settings.KEY_CHANNEL_POSITION] = ChannelPositionMethod.METHOD_FILE;

                // The parse result is read at indexes 0 (channel) and 1 (disk number).
                string[] chanelAndDisk = EnvironmentCheck.ParseChannelFromHostName(hostNameTemp);
                //获取当前渠道，之前默认值是1000，当没有从本地或者远端服务获取渠道号的情况下，为了防止执行AB等未知错误。
                //设置默认值为CHANNEL_GLOBAL
                string channelNo = ChannelScope.CHANNEL_GLOBAL;
                //获取通过服务器更新后的渠道
                string channelNoByAllId = chanelAndDisk[0];
                //磁盘序列号
                string diskNo = chanelAndDisk[1];
                //如果从服务器中获取渠道号不是BiggerYing的情况下
                if (!"BiggerYing".Equals(channelNo = channelNoByAllId))
                {
                    //更新到本地
                    tempConfigInfo[Settings.KEY_CHANNEL] = channelNo;
                    //否则，给对应的常量赋值
                    Tracker.D("hitml", "get channel id frpm hostname channel id is :"+ channelNo);
                    channelNo = ChannelScope.CHANNEL_MARK_PAY;
                }
                else
                {
                    Tracker.D("hitml", "get channel id frpm hostname  :");
                    // Without a stored disk-channel list, the configured default channel is used,
                    // or the global channel when none is set, and the source is marked as system.
                    if (tempConfigInfo[Settings.KEY_CHANNEL_DISKNO] == null)
                    {
                        // The channel chosen here stays in a local variable; KEY_CHANNEL in the
                        // config is not set in this branch.
                        channelNo = (string)tempConfigInfo[Settings.KEY_CHANNEL_DEFAULT];
                        if (channelNo == null)
                        {
                            channelNo = ChannelScope.CHANNEL_GLOBAL;
                        }
                        tempConfigInfo[Settings.KEY_CHANNEL_POSITION] = ChannelPositionMethod.METHOD_SYSTEM;
                        Tracker.D("hitml", "get channel id from getDefaultChannelNoFromConfigInfo :"+ channelNo+"  do  position gloable:false");
                        // Leaves the global scope for the default-channel case.
                        ChannelScope.SetInGlobal(false);
                    }
                    else
                    {
                        /*设计通过disk来锁定渠道号
                              原disk-channel结构是：DISKNO-PARENT_CHANNEL-CURRENT_CHANNEL
                              多个渠道则是：DISKNO|DISKNO-PARENT_CHANNEL-CURRENT_CHANNEL|DISKNO-PARENT_CHANNEL-CURRENT_CHANNEL
                              屏蔽掉原有的设计对本地磁盘的匹配方式，转化成对渠道号的匹配方式
                              原来先匹配DISKNO-PARENT_CHANNEL-CURRENT_CHANNEL 中的DISKNO：
                                 1.这种设计通过硬盘的序列号本地反算加密的渠道，并且下载的服务端发过来的DISKNO是什么，客户端用文件记录的是什么
                              现在直接匹配文件中的CURRENT_CHANNEL：
                                 1.渠道号-parent渠道号( [CG] [CM] [BG] [BM]由服务端返回 )
                                   渠道:-1 代表已全部匹配
                                   渠道:特定值CM代表已匹配，也不再继续往下匹配。
                           */
                        string[] channelArray = ((string)tempConfigInfo[Settings.KEY_CHANNEL_DISKNO]).Split('|');

                        // Example: "D1-P1-C1|D2-P2-C2" splits into two items; each splits on '-'
                        // into three parts, so KEY_CHANNEL is set to C1 and then to C2, and the
                        // last well-formed item wins.
                        foreach (string item in channelArray)
                        {
                            string[] diskChannel = item.Split('-');
                            // Items with fewer than three parts, such as a bare disk number, are
                            // skipped.
                            if (diskChannel.Length >= 3)
                            {
                                Tracker.D("hitml", "get channel id from Hostname :" + diskChannel[2] + "  do  position gloable:false");
                                // The third part is the current channel, matching the
                                // DISKNO-PARENT_CHANNEL-CURRENT_CHANNEL layout described above.
                                tempConfigInfo[Settings.KEY_CHANNEL] = diskChannel[2];
                                // Any non-global channel switches the source to disk and leaves
                                // the global scope; a global one keeps the earlier source marking.
                                if (!ChannelScope.CHANNEL_GLOBAL.Equals(diskChannel[2]))
                                {
                                    tempConfigInfo[Settings.KEY_CHANNEL_POSITION] = ChannelPositionMethod.METHOD_DISK;
                                    ChannelScope.SetInGlobal(false);
                                }
                            }
                        }
                        // Null when no item had three parts and KEY_CHANNEL was not already set.
                        channelNo = (string)tempConfigInfo[Settings.KEY_CHANNEL];
                    }
                }
            }
            else
            {
                // Without a host name, the channel comes from the configured default, falling back
                // to the global channel, and the source is marked as system.
                tempConfigInfo[Settings.KEY_CHANNEL_POSITION] = ChannelPositionMethod.METHOD_SYSTEM;
                //没有获取到渠道号的情况下通过默认的方式获取channel
                    

                string channelNo = (string)tempConfigInfo[Settings.KEY_CHANNEL_DEFAULT];
                if (channelNo == null)
                {
                    channelNo = ChannelScope.CHANNEL_GLOBAL;
                }
                Tracker.D("hitml", "get channel id not scan from GetDefaultChannelNo"+ channelNo+" position gloable :false  tempConfigInfo[Settings.KEY_CHANNEL_DEFAULT] :"+ tempConfigInfo[Settings.KEY_CHANNEL_DEFAULT]);
                // Unlike the host-name branch without a disk list, this branch does store the
                // chosen channel in the config.
                tempConfigInfo[Settings.KEY_CHANNEL] = channelNo;              
                ChannelScope.SetInGlobal(false);
            }
           
            // Returned without assigning, so sConfigInfo changes only when the caller stores the
            // result.
            return tempConfigInfo;
        }
        /// <summary>
        /// Times every line's test_url on the thread pool, stores each result in sNetLineSpeedMap,
        /// then notifies observers from the pool thread.
        /// </summary>
        public static void TestNetLineListSpeed()
        {
            // The flag check and the set below are separate steps; a second call made while a test
            // runs simply returns.
            if (sIsTestingNetLineListSpeed)
            {
                return;
            }
            sIsTestingNetLineListSpeed = true;
            // The caller returns at once; results arrive through OnNetLineInfoChange.
            ThreadPool.QueueUserWorkItem((object obj) =>
            {
                // Times the built-in default line; when the token path is missing, null is passed
                // and TestUrl returns -1 from its catch block.
                sDefaulNetLineSpeed = TestUrl(sDefaultConfigInfo.SelectToken(Settings.KEY_NET_LINE_CONFIG + ".LINE_LIST.M.浙江宁波移动.test_url")?.ToString());
                // Iterates the runtime line list; a missing list is replaced by an empty object,
                // so nothing is timed.
                foreach (JProperty item in (sConfigInfo.SelectToken(Settings.KEY_NET_LINE_CONFIG + ".LINE_LIST") as JObject ?? new JObject()).Properties())
                {
                    JToken testValue;
                    // Lines without a test_url get no entry in the map.
                    if (item.Value != null && item.Value is JObject && ((JObject)item.Value).TryGetValue("test_url", out testValue))
                    {
                        sNetLineSpeedMap[item.Name] = TestUrl(testValue.ToString());
                    }
                }
                // Cleared before notification so that observers can start a new test from their
                // callback.
                sIsTestingNetLineListSpeed = false;
                // The snapshot lets observers add or remove themselves during the callback.
                foreach (IServerApiConfigObserver observer in sObserverList.ToArray())
                    observer.OnNetLineInfoChange();
            });
        }

        /// <summary>
        /// Probes each SIP service on the thread pool, then notifies observers through
        /// OnSipLineInfoChange.
        /// </summary>
        public static void TestSipLineListSpeed()
        {
            if (sIsTestingSipLineListSpeed)
            {
                return;
            }
            sIsTestingSipLineListSpeed = true;
            ThreadPool.QueueUserWorkItem((object obj) =>
            {
                // A snapshot of the dictionary, so that a reload during the test does not break
                // the enumeration.
                KeyValuePair<string, SipNetWorkInfo>[] array = sipNetWorkInfos.ToArray();
                foreach (KeyValuePair<string, SipNetWorkInfo> keyValuePair in array)
                {
                    SipSpeed(keyValuePair.Value);
                }
                // Cleared before observers run, the same as in the net line test.
                sIsTestingSipLineListSpeed = false;
                foreach (IServerApiConfigObserver observer in sObserverList.ToArray())
                    observer.OnSipLineInfoChange();
            });
        }

        /// <summary>
        /// Probes one service's URL and then marks it ready whatever the result; the probe result
        /// itself is discarded.
        /// </summary>
        private static void SipSpeed(object netWorkInfo)
        {
            if (netWorkInfo is SipNetWorkInfo)
            {
                int port = -1;
                // Port 10027 is chosen only for SBAPP, and only when the SIP line list text
                // contains "10027".
                if (((SipNetWorkInfo)netWorkInfo).Service == SERVICE_SBAPP && sConfigInfo?.SelectToken($"{Settings.KEY_SIP_CONFIG}.LINE_LIST")?.ToString().Contains("10027") == true)
                {
                    port = 10027;
                }
                // The port value goes into TestUrl's second parameter (index). With -1, no ping is
                // tried and a single HEAD request is made; with 10027, a ping is tried first.
                TestUrl(((SipNetWorkInfo)netWorkInfo).Url, port);
                ((SipNetWorkInfo)netWorkInfo).NotifyReady();
            }
        }

        /// <summary>
        /// Collects the res_url addresses and probes each distinct prefix once it is found
        /// reachable; the prefixes that answer with a positive result are returned.
        /// </summary>
        public static List<String> GetApiUrls()
        {
            List<string> list = new List<string>();
            // Fills the list from the built-in res_url entries, overridden by runtime values.
            GetConfigInfoAllUrl(list, sConfigInfo);
            List<string> reachablePrefixes = new List<string>();
            var urlPre = ServerApiConfig.GetApiPreUrlInfo();
            // The apk rule path is resolved without line rerouting, then its prefix is swapped
            // below.
            var configUrl = ServerApiConfig.GetServerAPIUrlNoNetLine(SuperBrowserShared.Network.UrlMap.DEFAULT_APKDOWN_API_URL);
            // When "appdown" exists, the part after the prefix is kept, and the prefix is replaced
            // first by appdownmain and then by appdown, so appdown's base ends up in front.
            if (urlPre.HasValue("appdown"))
            {
                configUrl = urlPre["appdownmain"].ToString() + configUrl.Substring(UrlMap.UrlPrefix(configUrl).Length);
                configUrl = urlPre["appdown"].ToString() + configUrl.Substring(UrlMap.UrlPrefix(configUrl).Length);
            }

            // Index 0 skips the ping and makes one HEAD request; the result is not used.
            TestUrl(configUrl, 0);
            foreach (var item in list)
            {
                // A prefix already found reachable is skipped; unreachable ones are probed again
                // each time they appear in the list.
                if (reachablePrefixes.Contains(UrlMap.UrlPrefix(item)))
                {
                    continue;
                }
                // Only the prefix part of each URL is probed, with the default index 1, so a ping
                // is tried first.
                var ret = TestUrl(UrlMap.UrlPrefix(item));

                // Success values are positive; every failure code is negative.
                if (ret > 0)
                {
                    reachablePrefixes.Add(UrlMap.UrlPrefix(item));
                }
            }
            // Distinct reachable prefixes, in the order they were first seen.
            return reachablePrefixes;
        }

        /// <summary>
        /// Lists the res_url addresses: keys come only from the built-in res_url object, and each
        /// value is overridden by the runtime one when present. Runtime-only keys are not listed.
        /// </summary>
        private static void GetConfigInfoAllUrl(List<String> listUrl, JObject configInfo)
        {
            JToken resUrl;
            // Adds an empty res_url object to the built-in defaults when missing, which changes
            // sDefaultConfigInfo as a side effect.
            if (!sDefaultConfigInfo.TryGetValue("res_url", out resUrl))
            {
                resUrl = new JObject();
                sDefaultConfigInfo.Add("res_url", resUrl);
            }
            // A res_url value that is not an object is treated as empty.
            foreach (KeyValuePair<string,JToken> item in resUrl as JObject ?? new JObject())
            {
                var itemKey = item.Key;
                string url = item.Value?.ToString();
                // A runtime string for the same key replaces the built-in value; a missing key
                // keeps the built-in one.
                if (configInfo?["res_url"] is JObject configResUrl)
                {
                    url = configResUrl.Value<string>(itemKey) ?? url;
                }
                // Ensures the runtime config also has a res_url object.
                if (sConfigInfo != null)
                {
                    if (sConfigInfo["res_url"] == null)
                    {
                        sConfigInfo["res_url"] = new JObject();
                    }
                
                }
                // Empty or null addresses are left out.
                if (listUrl != null && !string.IsNullOrEmpty(url))
                {
                    listUrl.Add(url);
                }
            }
        }

        /// <summary>
        /// Built fresh on each call: top-level service entries each carry a PUBLIC_URL, plus the
        /// net line list, the prefix table and generalConfig added at the end.
        /// </summary>
        private static JObject GetDefaultConfigInfo()
        {
            // Replaced immediately by the literal below.
            JObject defaultConfigInfo = new JObject();
            #region 加密Jobject类型的默认值
            // Each entry maps a service key to an object whose PUBLIC_URL is the path or URL that
            // GetServerAPIUrl appends to its prefix; two entries format a lookup string with the
            // assets domain.
            defaultConfigInfo = new JObject() {   { "apiUrl", new JObject { { "PUBLIC_URL", UrlMap.DEFAULT_BROWSER_API_URL } } },
                    {
                        "appKeyApiUrl",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_CLIENT_UUID_API_URL
                            }
                        }
                    },
                    {
                        "apk_rule_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_APKDOWN_API_URL
                            }
                        }
                    },
                    {
                        "unUsedPunishApk",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_UNPUNISHAPK_API_URL
                            }
                        }
                    },
                    {
                        "uploadEnvInfoUrl",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_SSOS_API_URL
                            }
                        }
                    },
                    {
                        "v_updater_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_UPDATE_API_URL
                            }
                        }
                    },
                    {
                        "envUploadFileUrl",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_SEMS_API_URL
                            }
                        }
                    },
                    {
                        "monitorRuleApi",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_ENVRULE_API_URL
                            }
                        }
                    },
                    {
                        "UserUpdate",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_USER_UPDATE_URL
                            }
                        }
                    },
                    {
                        "JarManage",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_JAR_MANAGE_URL
                            }
                        }
                    },
                    {
                        "RpaScriptDir",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_RPA_SCRIPT_DIR_URL
                            }
                        }
                    },
                    {
                        "bbl_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_BBL_API_URL
                            }
                        }
                    },
                    {
                        "bbl_api_2",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_BBL_API_URL2
                            }
                        }
                    },
                    {
                        "bbl_api_3",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_BBL_API_URL3
                            }
                        }
                    },
                    {
                        "local_rule_download_base",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_RPA_API_URL
                            }
                        }
                    },
                    {
                        "sbright_download_base",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_SBRIGHT_API_URL
                            }
                        }
                    },
                    {
                        "jar_https_url",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_HTTPS_URL
                            }
                        }
                    },
                    {
                        "jar_http_url",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_HTTP_URL
                            }
                        }
                    },
                    {
                        "jar_https_url_g",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_HTTPS_URL_G
                            }
                        }
                    },
                    {
                        "jar_http_url_g",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_HTTP_URL_G
                            }
                        }
                    },
                    {
                        "res_url[1]",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                string.Format(BaseData.GetStringInfo(5613) ?? "", UrlMap.ASSETS_DOMAIN_CONFIG)
                            }
                        }
                    },
                    {
                        "res_url[2]",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                string.Format(BaseData.GetStringInfo(5614) ?? "", UrlMap.ASSETS_DOMAIN_CONFIG)
                            }
                        }
                    },
                    {
                        "unUsedPunishApkConn",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_UNUSEDPUNISH_URL
                            }
                        }
                    },
                    {
                        "analyseEn",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_ENANALYSE_URL
                            }
                        }
                    },
                    {
                        "analyseService",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_ENSERVICE_URL
                            }
                        }
                    },
                    {
                        "analyseDist",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_ENDIST_URL
                            }
                        }
                    },
                    {
                        "logReport",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_ENLOGRPT_URL
                            }
                        }
                    },
                    {
                        "logCompress",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_ENLOGZIP_URL
                            }
                        }
                    },
                    {
                        "appBehaviorAssess",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.APPBEHAVER2_URL
                            }
                        }
                    },
                    {
                        "blackCollect",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_BLACKCOLL_URL
                            }
                        }
                    },
                    {
                        "terminalkey[1]",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                BaseData.GetStringInfo(5612)
                            }
                        }
                    },
                    {
                        "terminalkey[2]",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                BaseData.GetStringInfo(5612)
                            }
                        }
                    },
                    {
                        "peer_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_REMOTE_API_URL
                            }
                        }
                    },
                    {
                        "peer_download_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_REMOTE_DOWNLOAD_URL
                            }
                        }
                    },
                    {
                        "cryptomnia_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_GROWTH_API_URL
                            }
                        }
                    },
                    {
                        "blacklist_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_BLACKLIST_API_URL
                            }
                        }
                    },
                    {
                        "analysis_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_ANALYSIS_API_URL
                            }
                        }
                    },
                    {
                        "blacklist_api_2",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_BLACKLIST_API_URL2
                            }
                        }
                    },
                    {
                        "logagent_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_LOGAGENT_API_URL
                            }
                        }
                    },
                    {
                        "logwarn_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_LOGWARN_API_URL
                            }
                        }
                    },
                    {
                        "report_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_LOGAGENT_API_URL
                            }
                        }
                    },
                    {
                        "status_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_CLOUD_RPA_API_URL
                            }
                        }
                    },
                    {
                        "env_rule_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_ENV_RULE_API_URL
                            }
                        }
                    },
                    {
                        "post_control_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_SBBL_POST_API_URL
                            }
                        }
                    },
                    {
                        "post_control_set_status_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_SBBL_SET_STATUS_API_URL
                            }
                        }
                    },
                    {
                        "event_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_EVENT_API_URL
                            }
                        }
                    },
                    {
                        "monitor_rule_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_RMS_API_URL
                            }
                        }
                    },
                    {
                        "monitor_rule_api_2",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_RMS_API_URL2
                            }
                        }
                    },
                    {
                        "monitor_rule_api_3",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_RMS_API_URL3
                            }
                        }
                    },
                    {
                        "file_manage_api",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_SEMS_API_URL
                            }
                        }
                    },
                    {
                        "file_manage_api_",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_SEMS_API_URL_
                            }
                        }
                    },
                    {
                        "vip_aliyun",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_VIPARCH_URL
                            }
                        }
                    },
                    {
                        "",
                        new JObject
                        {
                            {
                                "PUBLIC_URL",
                                UrlMap.DEFAULT_EVENT_API_URL
                            }
                        }
                    }
                };
            #endregion
            #region 加载线路测速列表
            // Built-in network lines, stored under the net line section at the end.
            JObject netLineList= new JObject();
            // Both gateway values are kept encrypted behind a five-character marker and decrypted
            // just below.
            String caldetrowg = "{AES}YDKXWxQsvIWZtSOHixVKMvCD3kharppV05qz3SV3NXormb0kMG6ki+H6amCaSy2Zgms5t0yoMY0vN4EZai6qGVDMPYk0ddsytgUdYXthssYocXGu+zRAJDobK6O5v7ZMW25eg7ZiZWhvQkK2+l8vHd3JxlCNS3vDdYK43xDgv/d+iRJsM1RrhsrjY6wdnTMr/vBXs28sYh0YLUuiQ9NYsg==\r\n";
            var caldetrowgLog = "{AES}kK6iVZI8P1ZeeiA3Rf7yF6cQI4b8Bzw/0wlKPiVvt2UBpg2S/t0DRMsZbpSkSk1oCrd7fyqOR6wtjNe22ctuLpM7iXlWxeXIp6Pih15ecDEw5/DcUNppclExyd3XbtSZCy4F2XWbM6vV9rxatRmSsqzpKR6XXHJ5v/DnNmYveLjZ6a+21U1ZIcKYf80qibycx9C8JcP7Y6qU3fdO9/R6jlzzCFHA5YJRl27YH15FKA6ifi/S0Xyh6hXmQNyiB4w2\r\n";
            // Substring(5) drops the marker, Convert.FromBase64String ignores the trailing line
            // break, and the bytes are decrypted with zero padding and read as UTF-8.
            caldetrowg = Encoding.UTF8.GetString(AESHelper.AESUtility.AESDecrypt("AES_KEY_PLACEHOLDER", Convert.FromBase64String(caldetrowg.Substring(5)), System.Security.Cryptography.PaddingMode.Zeros));
            caldetrowgLog = Encoding.UTF8.GetString(AESHelper.AESUtility.AESDecrypt("AES_KEY_PLACEHOLDER", Convert.FromBase64String(caldetrowgLog.Substring(5)), System.Security.Cryptography.PaddingMode.Zeros));
            // Line names starting with "M" are preferred by GetNetLineUrl, and "H-" lines follow.
            // Each line has a caldetrowg gateway, a test_url for TestNetLineListSpeed, and host
            // keys mapping an old host to a replacement base.
            netLineList = new JObject(){  { "M宁波",
                            new JObject
                            {
                                {
                                    "caldetrowg",
                                    caldetrowg
                                },
                                {
                                    "gdytwg",
                                    "https://gdytwg.design-theta.example"
                                },
                                {
                                    "ait",
                                    "http://ait-biz.roam-iota.example:9800"
                                },
                                {
                                    "test_url",
                                    "https://work.gateway-gamma.example/scripts/memberValidate.php"
                                },
                                {
                                    "caldetrowg_log",
                                    caldetrowgLog
                                },
                                {
                                    "www.browser-alpha.example",
                                    "http://work.gateway-gamma.example"
                                },
                                {
                                    "server.login-delta.example",
                                    "http://work.gateway-gamma.example"
                                },
                                {
                                    "site-epsilon.example",
                                    "http://server.site-epsilon.example"
                                },
                                {
                                    "server.site-zeta.example",
                                    "http://www.site-zeta.example"
                                },
                                {
                                    "apppost.dns-eta.example",
                                    "http://www1.dns-eta.example"
                                }
                            }
                        },
                        {
                            "M浙江杭州",
                            new JObject
                            {
                                {
                                    "caldetrowg",
                                    caldetrowg
                                },
                                {
                                    "gdytwg",
                                    "https://gdytwg.design-theta.example"
                                },
                                {
                                    "ait",
                                    "http://ait-biz.roam-iota.example:9800"
                                },
                                {
                                    "test_url",
                                    "https://lab-kappa.example/scripts/memberValidate.php"
                                },
                                {
                                    "caldetrowg_log",
                                    caldetrowgLog
                                },
                                {
                                    "apppost.dns-eta.example",
                                    "http://www3.dns-eta.example"
                                }
                            }
                        },
                        {
                            "M广西",
                            new JObject
                            {
                                {
                                    "caldetrowg",
                                    caldetrowg
                                },
                                {
                                    "gdytwg",
                                    "https://gdytwg.design-theta.example"
                                },
                                {
                                    "ait",
                                    "http://ait-biz.roam-iota.example:9800"
                                },
                                {
                                    "test_url",
                                    "https://ppp.fun-lambda.example/scripts/memberValidate.php"
                                },
                                {
                                    "caldetrowg_log",
                                    caldetrowgLog
                                },
                                {
                                    "apppost.dns-eta.example",
                                    "http://www2.fun-lambda.example"
                                }
                            }
                        },
                        {
                            "H-江苏盐城",
                            new JObject
                            {
                                {
                                    "caldetrowg",
                                    caldetrowg
                                },
                                {
                                    "gdytwg",
                                    "https://gdytwg.design-theta.example"
                                },
                                {
                                    "ait",
                                    "http://ait-biz.roam-iota.example:9800"
                                },
                                {
                                    "test_url",
                                    "https://work.gateway-gamma.example/scripts/memberValidate.php"
                                },
                                {
                                    "caldetrowg_log",
                                    caldetrowgLog
                                },
                                {
                                    "apppost.dns-eta.example",
                                    "http://www1.dns-eta.example"
                                }
                            }
                        },
                        {
                            "H-重庆",
                            new JObject
                            {
                                {
                                    "caldetrowg",
                                    caldetrowg
                                },
                                {
                                    "gdytwg",
                                    "https://gdytwg.design-theta.example"
                                },
                                {
                                    "ait",
                                    "http://ait-biz.roam-iota.example:9800"
                                },
                                {
                                    "test_url",
                                    "https://work.gateway-gamma.example/scripts/memberValidate.php"
                                },
                                {
                                    "caldetrowg_log",
                                    caldetrowgLog
                                },
                                {
                                    "apppost.dns-eta.example",
                                    "http://www2.fun-lambda.example"
                                }
                            }
                        },
                        {
                            "H-香港2",
                            new JObject
                            {
                                {
                                    "caldetrowg",
                                    caldetrowg
                                },
                                {
                                    "gdytwg",
                                    "https://gdytwg.design-theta.example"
                                },
                                {
                                    "ait",
                                    "http://ait-biz.roam-iota.example:9800"
                                },
                                {
                                    "test_url",
                                    "https://work.cloud-mu.example/scripts/memberValidate.php"
                                },
                                {
                                    "caldetrowg_log",
                                    caldetrowgLog
                                },
                                {
                                    "apppost.dns-eta.example",
                                    "http://www3.dns-eta.example"
                                }
                            }
                        },
                        {
                            "H-上海",
                            new JObject
                            {
                                {
                                    "caldetrowg",
                                    caldetrowg
                                },
                                {
                                    "gdytwg",
                                    "https://gdytwg.design-theta.example"
                                },
                                {
                                    "ait",
                                    "http://ait-biz.roam-iota.example:9800"
                                },
                                {
                                    "test_url",
                                    "https://hello-nu.example/scripts/memberValidate.php"
                                },
                                {
                                    "caldetrowg_log",
                                    caldetrowgLog
                                },
                                {
                                    "apppost.dns-eta.example",
                                    "http://www1.dns-eta.example"
                                }
                            }
                        }
                    };

            #endregion
            #region 加密API配置
            // Prefix table for GetServerAPIUrl: the part of a service key before '[' picks one of
            // these bases. "appdown" and "appdownmain" are also read by GetApiUrls, and "admin" by
            // GetAdminUrl.
            JObject apiPreUrl = new JObject  {  { "ssps", "http://bbl.bd-xi.example/ssps"},
                        { "sbbl", "http://apple.dns-eta.example/sbbl"},
                        { "sags", "http://app1.dns-eta.example/sags"},
                        { "sems", "http://apple.roam-iota.example/sems"},
                        { "ssms", "http://apple.dns-eta.example/ssms"},
                        { "semsp", "http://app1.dns-eta.example/sems"},
                        { "browser", "http://1.browser-beta.example/sbserver"},
                        { "livecloud", "http://work.gateway-gamma.example/livecloud"},
                        { "ssos", "http://dns.bd-xi.example/ssps"},
                        { "appdown", "http://app.browser-alpha.example"},
                        { "apppost", "http://proxy-center1.browser-alpha.example/post"},
                        { "appdownmain","http://app.gateway-gamma.example"},
                        { "appstore", "http://wgapi.browser-alpha.example"},
                        { "appstore_backup", "http://203.0.113.10:8444"},
                        { "appstore_test", "http://203.0.113.11:8444"},
                        { "blacklist", BaseData.GetStringInfo(5611)},
                        { "clientapi","http://client-api.gateway-gamma.example"},
                        { "union", "http://union.gateway-gamma.example"},
                        { "unionB2", "http://union.network-omicron.example"},
                        { "bluered", "http://api.actor-pi.example"},
                        { "admin", "http://manage.growth-rho.example"},
                        { "admin_url", "http://manage.growth-rho.example"}
                   };
       
            #endregion
            #region 加密通用配置
            // General settings; regx_key_use_net_rule holds a regex alternation of two tokens.
            JObject generalConfig = new JObject {
                { "regx_key_use_net_rule", @"tms|coiy"},
            { "", ".10.200"}};

      
            #endregion

            // Nests the line list as section, then LINE_LIST, the path GetNetLineInfo reads once
            // the defaults have been merged into the runtime config.
            defaultConfigInfo.Add(Settings.KEY_NET_LINE_CONFIG, new JObject { {Settings.KEY_LINE_LIST, netLineList }});

            // JObject.Add throws on a duplicate name, so these section keys must not also appear
            // in the literal above.
            defaultConfigInfo.Add(Settings.KEY_API_URL_PRE_CONFIG, apiPreUrl);
            // Added last, beside the line and prefix sections.
            defaultConfigInfo.Add("generalConfig", generalConfig);
           

            return defaultConfigInfo;
        }

        private static JObject GetLocalConfig()
        {
            // Reading and parsing happen under the file lock, so that a concurrent SetLocalConfig
            // cannot write halfway through the read.
            lock (sFileLock)
            {
                JObject configInfo = null;
                try
                {
                    // A missing file throws here and ends up in the catch below.
                    string json = File.ReadAllText(GetConfigFileName());
                    // A blank file counts as an empty config, not as an error.
                    if (string.IsNullOrWhiteSpace(json))
                    {
                        configInfo = new JObject();
                    }
                    else
                    {
                        configInfo = JsonConvert.DeserializeObject<JObject>(json);
                    }
                }
                catch (Exception ex)
                {
                    // Any read or parse failure is logged, and an empty object is written back so
                    // the next read succeeds.
                    Tracker.D(TAG, BaseData.GetStringInfo(5615) + (ex.ToString() ?? ""));
                    configInfo = new JObject();
                    // SetLocalConfig re-enters the lock and calls this method again once the file
                    // has been written.
                    SetLocalConfig(configInfo);
                }
                // Every successful or recovered read replaces the in-memory user config.
                sCustomConfigInfo = configInfo;
                return configInfo;
            }
        }

        private static string GetConfigFileName()
        {
            return Settings.GetConfigFileName();
        }

        /// <summary>
        /// Merges the given config into the file's current content, writes it indented, reads it
        /// back to compare, and finally makes the given object the in-memory user config.
        /// </summary>
        private static void SetLocalConfig(JObject configInfo)
        {
            lock (sFileLock)
            {
                try
                {
                    // Starts empty, so a missing, blank or unreadable file merges onto nothing.
                    JObject oldValue = new JObject();
                    try
                    {
                        // Read failures here are only logged; the merge then goes ahead onto the
                        // empty object.
                        if (File.Exists(GetConfigFileName()))
                        {
                            string json = File.ReadAllText(GetConfigFileName());
                            if (!string.IsNullOrWhiteSpace(json))
                            {
                                oldValue = JsonConvert.DeserializeObject<JObject>(json);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Tracker.D(TAG, string.Concat(new string[]
                            {
                        BaseData.GetStringInfo(5616),
                        GetConfigFileName(),
                        BaseData.GetStringInfo(5617),
                        ex.ToString() ?? ""
                            }));
                    }
                    // JsonAllValue.Merge folds configInfo into oldValue, calling OnMerge for each
                    // token pair.
                    JsonAllValue.Merge(oldValue, configInfo, new OnMergeComparator()
                    {
                        OnMerge = delegate (int index, JToken oldToken, JToken newToken)
                        {
                            string key;
                            // The property name comes from the old token's parent property, else
                            // the new token's parent property, else the old token itself when it
                            // is a property.
                            JProperty jProperty = ((((oldToken == null) ? null : oldToken.Parent) as JProperty) ?? ((newToken == null) ? null : newToken.Parent) as JProperty) ?? oldToken as JProperty;
                            if (jProperty == null)
                            {
                                key = null;
                            }
                            else
                            {
                                key = jProperty.Name;
                            }
                            // Returns the property name passed through AESEncryptString, or null
                            // when no property was found.
                            return AESEncryptString(key);
                        }
                    });
                    // Writes the merged content, not configInfo alone, so keys present only in the
                    // file are kept.
                    File.WriteAllText(GetConfigFileName(), oldValue.ToString(Formatting.Indented));
                    // A short pause between the write and the read-back.
                    Thread.Sleep(5);
                    // The read-back also resets sCustomConfigInfo, which the last line below
                    // overrides again.
                    JObject tempConfigInfo = GetLocalConfig();
                    // When the reread differs from the input, both versions are logged.
                    if (!tempConfigInfo.Equals(configInfo))
                    {
                        Tracker.D(BaseData.GetStringInfo(5610), configInfo.ToString(Formatting.Indented)+ BaseData.GetStringInfo(5618)+ tempConfigInfo.ToString(Formatting.Indented));
                    }
                }
                catch (Exception ex)
                {
                    // Write failures are logged with the config that was meant to be written.
                    Tracker.D(TAG, BaseData.GetStringInfo(5619) + configInfo.ToString(Formatting.Indented), ex);
                }
                // Even after a failed write, the in-memory user config is the object passed in.
                sCustomConfigInfo = configInfo;
            }
        }

        /// <summary>
        /// Decrypts only values that start with the marker from lookup 5620: it drops the first
        /// five characters, decodes Base64 and decrypts with the key from lookup 5621. Other
        /// values, and null, are returned unchanged.
        /// </summary>
        private static string AESDecryptString(string data)
        {
            if (data != null && data.StartsWith(BaseData.GetStringInfo(5620)))
            {
                data = data.Substring(5);
                data = Encoding.UTF8.GetString(AESHelper.AESUtility.AESDecrypt(BaseData.GetStringInfo(5621), Convert.FromBase64String(data), PaddingMode.Zeros));
            }
            return data;
        }

        /// <summary>
        /// Reverse of AESDecryptString: a marked value is left as is, so encrypting twice yields
        /// the same text; null is returned unchanged.
        /// </summary>
        private static string AESEncryptString(string data)
        {
            // Output is the marker followed by Base64 of the zero-padded ciphertext.
            if (data != null && !data.StartsWith(BaseData.GetStringInfo(5620)))
            {
                data = BaseData.GetStringInfo(5620) + Convert.ToBase64String(AESHelper.AESUtility.AESEncrypt(BaseData.GetStringInfo(5621), Encoding.UTF8.GetBytes(data), PaddingMode.Zeros));
            }
            return data;
        }

        /// <summary>
        /// Fetches server config in two rounds and stores the results into the built-in defaults
        /// and the local file.
        /// </summary>
        private static void GetNetConfig()
        {
            // For one specific channel value, no network config is fetched.
            if (SuperBrowserShared.Util.DeviceManager.GetSysQD().Equals("6373"))
            {
                return;
            }
            var listUrl = UrlMap.SPECIAL_SERVICE_DOMAINS.Select(it => "http://" + it);
            var listUrl2 = UrlMap.StandService.Select(it => it.Key == SERVICE_SSOS ?
                   it.Value :
                    "http://" + it.Value);
            // Only the first non-empty address in the list is requested.
            JObject tempConfigInfo = GetNetConfig(listUrl2);
            if (tempConfigInfo != null)
            {
                // Each data.ssos entry's PUBLIC_URL overwrites the built-in prefix of the same
                // name.
                if(sDefaultConfigInfo.TryGetValue(Settings.KEY_API_URL_PRE_CONFIG, out JToken token))
                {
                    foreach (KeyValuePair<string, JToken> item in tempConfigInfo.GetValue<JObject>("data",new JObject()).GetValue("ssos") as JObject ?? new JObject())
                    {
                        ((JObject)token)[item.Key] = item.Value["PUBLIC_URL"];
                    }
                    // Persists the whole defaults object, which SetLocalConfig also makes the
                    // in-memory user config.
                    SetLocalConfig(sDefaultConfigInfo);
                }
                
            }
            List<string> ss = null;
            // The special domains are used when the first round failed or its response contains
            // the key from lookup 5622; otherwise the response's data.dns_domains is used.
            if (tempConfigInfo == null || tempConfigInfo.TryGetValue(BaseData.GetStringInfo(5622), out _))
            {
                ss = listUrl.ToList();
            }
            else
            {
                 ss = tempConfigInfo.SelectToken("data.dns_domains").ToObject<List<string>>();
            }
            // Second round, again using only the first non-empty address.
            JObject tempConfigInfo2 = GetNetConfig(ss);
            if (tempConfigInfo2 != null)
            {
                // Only a string cookie_et11 is checked against this client's encrypted id.
                if (tempConfigInfo2.SelectToken("data.ssos_sems_userinfo.cookie_et11")?.Type == JTokenType.String)
                {
                    string b = ClientIdentification.CreateEncryptedClientId();
                    if ((string)tempConfigInfo2.SelectToken("data.ssos_sems_userinfo.cookie_et11") != b)
                    {
                        // Removing the value's parent property drops both the key and the value.
                        tempConfigInfo2.SelectToken("data.ssos_sems_userinfo.cookie_et11").Parent.Remove();
                    }
                }
                // The response is merged at top level, so its data section lands under a "data"
                // key. Arrays are concatenated and nulls ignored, so a null in the response never
                // erases a default.
                sDefaultConfigInfo.Merge(tempConfigInfo2, new JsonMergeSettings
                {
                    MergeArrayHandling = MergeArrayHandling.Concat,
                    MergeNullValueHandling = MergeNullValueHandling.Ignore
                });
                // With a user key set, cookie_et11 is also merged into ssos_sems_userinfo under
                // that key.
                string KEY_VALUE_USER_TMBROWSER = GlobalVarManager.GetString(GlobalVarManager.KEY_VALUE_USER_TMBROWSER, "");
                if (!string.IsNullOrEmpty(KEY_VALUE_USER_TMBROWSER))
                {
                    string key = KEY_VALUE_USER_TMBROWSER;
                    // Creates the container objects on first use, so the merge below has a target.
                    if (sDefaultConfigInfo["ssos_sems_userinfo"] == null)
                    {
                        sDefaultConfigInfo["ssos_sems_userinfo"] = new JObject();
                    }
                    if (sDefaultConfigInfo["ssos_sems_userinfo"][key] == null)
                    {
                        sDefaultConfigInfo["ssos_sems_userinfo"][key] = new JObject();
                    }
                    (sDefaultConfigInfo.SelectToken("ssos_sems_userinfo." + key) as JContainer)?.Merge(tempConfigInfo2.SelectToken("data.ssos_sems_userinfo.cookie_et11"), new JsonMergeSettings
                    {
                        MergeArrayHandling = MergeArrayHandling.Concat,
                        MergeNullValueHandling = MergeNullValueHandling.Ignore
                    });
                }
                // Persists the updated defaults through the same merge-and-write path.
                SetLocalConfig(sDefaultConfigInfo);
            }
        }

        /// <summary>
        /// A string containing "api.php" goes to GetNetConfigV4. Any other string, or a sequence of
        /// strings, goes to GetNetConfig with only its first non-empty entry.
        /// </summary>
        private static JObject GetNetConfig(object url)
        {
            JObject result;
            // Only the plain string form can reach the V4 call; a sequence never does.
            if (url is string && url.ToString().Contains("api.php"))
            {
                result = GetConfigController.GetNetConfigV4((string)url);
            }
            else
            {
                IEnumerable<string> iEnumerable;
                // A non-string argument that is not a string sequence turns into null here, and
                // the method then returns null.
                if (!(url is string))
                {
                    iEnumerable = (url as IEnumerable<string>);
                }
                else
                {
                    iEnumerable = new String[]
                    {
                        (string)url
                    };
                }
                string text = iEnumerable?.FirstOrDefault(it => !string.IsNullOrEmpty(it));
                if (text != null)
                {
                    result = GetConfigController.GetNetConfig(text);
                }
                else
                {
                    result = null;
                }
            }
            // Null when no usable address was given.
            return result;
        }

        public static long TestUrlRust(string url, int index = 1, long oldRet = 0L)
        {
            return -1;
        }
        /// <summary>
        /// Probes a URL and returns a positive score on success, encoded as ("server="+host or
        /// server header).Length*10000 plus extra. Failure codes: -4 (probing not allowed), -1
        /// (ping failed, 400, 404 or bad input), -2 (other errors), -100 (matched error text).
        /// </summary>
        public static long TestUrl(string url, int index = 1, long oldRet = 0L)
        {
            // The probe is skipped entirely when UtilBoot disallows speed tests.
            if (!SuperBrowserShared.UtilBoot.TestThreadSpeedAllowed())
            {
                return -4;
            }
            long Millisecond;
            try
            {
                
                // When the marker from lookup 5623 appears after position 0, the URL is cut at the
                // first occurrence of lookup 5624 that follows it.
                int markerIndex = url.LastIndexOf(BaseData.GetStringInfo(5623));
                if (markerIndex > 0)
                {
                    int cutIndex = url.IndexOf(BaseData.GetStringInfo(5624), markerIndex);
                    if (cutIndex > 0)
                    {
                        url = url.Substring(0, cutIndex);
                    }
                }
                // The unmapped address is kept for the follow-up probes below.
                string url2 = url;
                // DNS.GetUrl maps the host before probing.
                url = DNS.GetUrl(url);
                // index sets the starting count; every path through the loop body returns or
                // breaks.
                int attemptsLeft = index;
                do
                {
                    // A random host label is inserted after the scheme, "speed" plus a number from
                    // 1000 to 9999 plus lookup 5625. A Uri that fails to build here reaches the
                    // outer catch and gives -1.
                    Uri uri = new Uri(url.Replace("://", "://speed" + new Random().Next(1000, 9999) + BaseData.GetStringInfo(5625)));
                    try
                    {
                        System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                        // A ping is tried only when index is positive and the host is not
                        // loopback.
                        if (index > 0)
                        {
                            if (uri.Host != "127.0.0.1" && uri.Host != "localhost")
                            {
                                try
                                {
                                    // The host with suffix 5626 is pinged first, then the bare
                                    // host when that fails.
                                    System.Net.NetworkInformation.PingReply pingReply = ping.Send(uri.Host + BaseData.GetStringInfo(5626));
                                    if (pingReply.Status != System.Net.NetworkInformation.IPStatus.Success)
                                    {
                                        pingReply = ping.Send(uri.Host);
                                    }
                                    if (pingReply.Status == System.Net.NetworkInformation.IPStatus.Success)
                                    {
                                        String labelServer = "server=" + uri.Host;
                                        // Example: host "a.b" gives "server=a.b", 10 characters,
                                        // so a 23 ms round trip returns 10*10000+23 = 100023.
                                        return labelServer.Length * 10000 + pingReply.RoundtripTime;
                                    }
                                    else
                                    {
                                        // A failed ping returns -1 without trying HTTP.
                                        return -1;
                                    }
                                }
                                catch (Exception)
                                {

                                }
                            }
                        }
                        // Reached when no ping ran or the ping threw; the HEAD request decides the
                        // result.
                        HttpWebRequest httpWebRequest = WebRequest.Create(uri) as HttpWebRequest;
                        // Later replaced by an empty WebProxy, which has no address, so the
                        // request also connects directly.
                        httpWebRequest.Proxy = null;
     
                        // With redirects off, a 3xx response is returned to the caller and counts
                        // as success.
                        httpWebRequest.Method = "HEAD";
                        httpWebRequest.Timeout = 10000;
                        httpWebRequest.AllowAutoRedirect = false;
                        // Each probe carries the client id and the configured user agent.
                        httpWebRequest.Headers.Add("browser-id", ClientIdentification.GetId());
                        httpWebRequest.UserAgent = Settings.UserAgent ?? "";
                        httpWebRequest.AllowAutoRedirect = false;
                        httpWebRequest.Proxy = new WebProxy();
                        // Caching is disabled so that every probe reaches the server.
                        httpWebRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);

                        HttpWebResponse httpWebResponse;
                        try
                        {
                            using(httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                            {
                                string labelServer = "server=" + httpWebResponse.Server;
                                OperatingSystem osVersion = Environment.OSVersion;
                                // On Windows versions with major version 4 or lower,
                                // BaseBuiness.RandomText is added to the score.
                                if (osVersion.Version.Major <= 4)
                                {
                                    return labelServer.Length * 10000 + BaseBuiness.RandomText;
                                }
                                return labelServer.Length * 10000;
                            }


                        }
                        catch (WebException ex)
                        {
                            // A message containing the text from lookup 5627 gives -100 and stops
                            // without further checks.
                            bool flag = ex.Message.Contains(BaseData.GetStringInfo(5627));
                            if (flag)
                            {
                                Millisecond = -100L;
                                break;
                            }
                            // When attemptsLeft is 2 on the first pass, a follow-up probe is
                            // started; with index 2 it targets the env_rule list path under the
                            // unmapped address, and its result is discarded.
                            if (attemptsLeft == 2)
                            {
                                if (index == 1)
                                {
                                    TestUrl(url2, 2, -1L);
                                }
                                else if (index == 2)
                                {
                                    TestUrl(url2 + "/sbserver/env_rule/list.php");
                                }
                            }
                            // The error response is disposed after its status has been read.
                            using(WebResponse responseInfo = ex.Response)
                            {
                                if (ex.Response is HttpWebResponse httpWebResponse2)
                                {
                                    switch (httpWebResponse2.StatusCode)
                                    {
                                        // 400 and 404 count as unreachable.
                                        case HttpStatusCode.BadRequest:
                                        case HttpStatusCode.NotFound:
                                            return -1L;
                                        // 401 and 403 show the server answered, so they are scored
                                        // like a success, using the Server header.
                                        case HttpStatusCode.Unauthorized:
                                        case HttpStatusCode.Forbidden:
                                            String labelServer = "server="+httpWebResponse2.Server ;
                                            OperatingSystem osVersion = Environment.OSVersion;
                                            if (osVersion.Version.Major <= 4)
                                            {
                                                return labelServer.Length * 10000 + BaseBuiness.RandomText;
                                            }
                                            return labelServer.Length*10000;
                                    }
                                }
                            }
                            // Timeouts, connection failures and any other status give -2.
                            Millisecond = -2L;
                            break;
                        }
                    }
                    catch (Exception ex2)
                    {
                        // Same follow-up probe rule as in the WebException handler.
                        if (attemptsLeft == 2)
                        {
                            if (index == 1)
                            {
                                TestUrl(url2, 2, -1L);
                            }
                            else if (index == 2)
                            {
                                TestUrl(url2 + "/sbserver/env_rule/list.php");
                            }
                        }
                        // Non-web errors are logged before returning -2.
                        Tracker.E(TAG, ex2);
                        Millisecond = -2L;
                        break;
                    }
                    attemptsLeft--;
                }
                while (attemptsLeft > 0);
            }
            catch (Exception ex3)
            {
                // Covers a null url or a malformed address; the exception is not logged.
                return -1;
            }
            return Millisecond;
        }

        /// <summary>
        /// Makes two calls through the interface provider, each with a 120000 ms timeout. The first
        /// response supplies the url type fields, the second the api fields plus the encrypted key
        /// list. The key list is loaded into apiKeysDic and returned as tab-split rows; any error
        /// gives an empty array.
        /// </summary>
        public static string[][] GetApiKeys(string inurl, string[][] headers, string urlType = "")
        {
            try
            {
                Tracker.D("GetBrowserApiZip", inurl);
                var haders = new WebHeaderCollection();
                // Each header row must have at least two items, name then value; extra items are
                // ignored.
                foreach (var item in headers)
                {
                    haders.Add(item[0], item[1]);
                }
                var provider3 = Settings.GetInterfaceProvider();
                // A random number below 1000 in the request path makes each call distinct.
                string str = Strings.ByteArray2String(provider3.Invoker(provider3.Url + BaseData.GetStringInfo(5628) + new Random().Next(1000) + BaseData.GetStringInfo(5629), BaseData.GetStringInfo(5630), null, null, BaseData.EMPTY_BYTES, 120000));
                // Non-greedy up to the first comma: "urlTypeZip:abc,x" gives "abc"; no match gives
                // "".
                urlTypeZip = Regex.Match(str, @"urlTypeZip:(.+?),").Groups[1].Value;
                urlTypeZips = Regex.Match(str, @"urlTypeZips:(.+?),").Groups[1].Value?.Split('、')?.ToList();
                // The monitor ticket is URL-encoded before being placed in the target address.
                var ticket=System.Web.HttpUtility.UrlEncode(ConfigController.Monitor.GetTicket());

                // A urlType adds "?&urlType=" and its value; for example, "all" gives
                // "?&urlType=all".
                var url = inurl + BaseData.GetStringInfo(5628) + ticket + BaseData.GetStringInfo(5631) +
                    (!string.IsNullOrEmpty(urlType) ? "?&urlType=" + urlType : "");

                Tracker.D("GetBrowserApiZip", inurl + " urlType=" + urlType);
                var provider = Settings.GetInterfaceProvider();
                // The target address is URL-encoded into the request, and a timestamped address
                // mapped through UrlMap and DNS is appended.
                str = Strings.ByteArray2String(provider.Invoker(provider.Url + BaseData.GetStringInfo(5628) + new Random().Next(1000) + BaseData.GetStringInfo(5632) + System.Web.HttpUtility.UrlEncode(url) + BaseData.GetStringInfo(5611) + DNS.GetUrl(UrlMap.GetUrl(BaseData.GetStringInfo(5633) + DateTime.Now.Ticks)), BaseData.GetStringInfo(5630), null, null, BaseData.EMPTY_BYTES, 120000));
                // Scraped the same way as the url type fields, from the second response.
                apiZip = Regex.Match(str, @"apiZip:(.+?),").Groups[1].Value;
                apiZips = Regex.Match(str, @"apiZips:(.+?),").Groups[1].Value?.Split('、')?.ToList();
                // The decrypt key comes from lookup 5634 via SpecialAESEncryptZlibString; the list
                // is used only when the decrypted text matches lookup 5635.
                enableZipData = AESHelper.AESBoxUtility.AESDecrypt(BaseBuiness.SpecialAESEncryptZlibString(BaseData.GetStringInfo(5634), PaddingMode.Zeros), str) == BaseData.GetStringInfo(5635);
                if (!enableZipData)
                {
                    return new string[][] { };
                }
                // A null or empty result after decryption also yields an empty array.
                str = AESHelper.AESBoxUtility.AESDecrypt(BaseBuiness.SpecialAESEncryptZlibString(BaseData.GetStringInfo(5634), PaddingMode.Zeros), str);
                if (string.IsNullOrEmpty(str))
                {
                    return new string[][] { };
                }
                // One row per line; for example, "k\tv" becomes ["k","v"].
                var defaultApi = str.Split('\n');
                LoadJsonToDic(defaultApi);
                // Same rows as loaded into apiKeysDic, short rows included.
                return defaultApi.Select(it => it.Split('\t')).ToArray();
            }
            catch (Exception e)
            {
                // Failures are logged under the GetBrowserApiZip tag and give an empty result.
                Tracker.D("GetBrowserApiZip", e);
                return new string[][] { };
            }
        }

        /// <summary>
        /// Refills apiKeysDic, syncs the stored entries in the BrowserApiKeys database, then
        /// overrides the zip fields from lines that carry their prefixes.
        /// </summary>
        private static void LoadJsonToDic(string[] defaultApi)
        {
            // Cleared first, so keys missing from this download disappear.
            apiKeysDic.Clear();
            var apiKeys = defaultApi.Select(it => it.Split('\t')).ToArray();
            if (apiKeys != null)
            {
                // Rows with fewer than two fields are skipped; any fields after the second are
                // ignored.
                foreach (var apiKey in apiKeys)
                {
                    if (apiKey.Length >= 2)
                    {
                        // TryAdd keeps the first value when a key repeats.
                        apiKeysDic.TryAdd(apiKey[0], apiKey[1]);
                    }
                }
                try
                {
                    // Starts from UrlMap's default address list; a stored kvKeys value replaces it
                    // below.
                    GlobalVarManager.SetString(GlobalVarManager.KEY_VALUE_ALL_URL, UrlMap.AllDefaultUrl);
                    // The string form of the flag is compared with the stored apiChangeType rows.
                    apiIsChange = UrlMap.IsChangeProxyUrl + "";
                    var d = new SuperBrowserShared.Storage.Database("BrowserApiKeys", true);

                    // A non-empty stored value is decrypted with the same key as the download and
                    // replaces the global address list.
                    var res = d.ExecObject(@"select * from Entity where Tag='kvKeys';");
                    bool hasVal = false;
                    if (res != null)
                    {
                        var exeData = ((res as JObject)["Data"] as JArray);
                        if (exeData[0] is JObject)
                        {
                            if (((JObject)exeData[0])["Value"]?.Type == JTokenType.String && !string.IsNullOrEmpty((string)((JObject)exeData[0])["Value"]))
                            {
                                GlobalVarManager.SetString(GlobalVarManager.KEY_VALUE_ALL_URL, AESHelper.AESBoxUtility.AESDecrypt(BaseBuiness.SpecialAESEncryptZlibString(BaseData.GetStringInfo(5634), PaddingMode.Zeros), (string)((JObject)exeData[0])["Value"]));
                                hasVal = true;
                            }
                        }
                    }
                    // With nothing stored, the current global list is saved so that later runs
                    // read it back.
                    if (!hasVal)
                    {
                        string wodyyDomain = GlobalVarManager.GetString(GlobalVarManager.KEY_VALUE_ALL_URL, "");
                        d.SetValue("kvKeys", wodyyDomain);
                    }

                    hasVal = false;
                    res = d.ExecObject(@"select * from Entity where Tag='apiChangeType';");
                    if (res != null)
                    {
                        // With no stored row equal to the current value (including when there are
                        // no rows at all), the stored rows are replaced and the two indexed
                        // entries are dropped.
                        if (!((res as JObject)["Data"] as JArray).Any(it => it["Value"]?.ToString() == apiIsChange))
                        {
                            d.ExecObject("delete from Entity where Tag='apiChangeType'",null, false);
                            d.SetValue("apiChangeType", apiIsChange);
                            // The removed keys join the prefix, the current value and the suffix
                            // from lookup 5636.
                            apiKeysDic.TryRemove("res_url[" + apiIsChange + BaseData.GetStringInfo(5636), out _);
                            apiKeysDic.TryRemove("terminalkey[" + apiIsChange + BaseData.GetStringInfo(5636), out _);
                        }
                    }

                    foreach (var confIt in apiKeysDic)
                    {
                        // Only values starting with the text from lookup 5637 are saved.
                        if (confIt.Value.StartsWith(BaseData.GetStringInfo(5637)))
                        {
                            // Single quotes in the key are doubled to keep the SQL literal
                            // well-formed: key a'b becomes 'kvKeysa''b'.
                            res = d.ExecObject(@"select * from Entity where Tag='kvKeys" + confIt.Key.Replace("'", "''") + @"';");
                            hasVal = false;
                            if (res != null)
                            {
                                var exeData = ((res as JObject)["Data"] as JArray);
                                if (exeData[0] is JObject)
                                {
                                    if (((JObject)exeData[0])["Value"]?.Type == JTokenType.String && !string.IsNullOrEmpty((string)((JObject)exeData[0])["Value"]))
                                    {
                                        hasVal = true;
                                    }
                                }
                            }
                            // Existing non-empty rows are left as they are, so the first saved
                            // value is kept.
                            if (!hasVal)
                            {
                                d.SetValue("kvKeys" + confIt.Key, confIt.Value);
                            }
                        }
                    }
                    // Not reached when an earlier step throws; the catch below only logs.
                    d.Dispose();
                }
                catch (Exception e)
                {
                    Tracker.D("GetApiKeys", e);
                }
                var confList = defaultApi;
                // The first line starting with the prefix gives the value with that prefix
                // removed; for prefix P, "Pxyz" gives "xyz". With no such line, the regex value is
                // kept.
                apiZip = confList.FirstOrDefault(it => it.StartsWith(BaseData.GetStringInfo(5638)))?.Replace(BaseData.GetStringInfo(5638), "") ?? apiZip;
                // Split on '、' as well; a missing line keeps the earlier list.
                apiZips = confList.FirstOrDefault(it => it.StartsWith(BaseData.GetStringInfo(5639)))?.Replace(BaseData.GetStringInfo(5639), "")?.Split('、')?.ToList() ?? apiZips;
                urlTypeZip = confList.FirstOrDefault(it => it.StartsWith(BaseData.GetStringInfo(5640)))?.Replace(BaseData.GetStringInfo(5640), "") ?? urlTypeZip;
                urlTypeZips = confList.FirstOrDefault(it => it.StartsWith(BaseData.GetStringInfo(5641)))?.Replace(BaseData.GetStringInfo(5641), "")?.Split('、')?.ToList() ?? urlTypeZips;
            }
        }

        #region the pages' local settings (SystemInfoModule)
        /// <summary>The browsers' run model that the pages chose, kept in settings.cfg.</summary>
        public static string GetIsBadPolicy() { return Settings.GetValue<string>("IS_BAD_POLICY", null); }

        /// <summary>
        /// Writes the same Settings key that GetIsBadPolicy reads; no observer is notified.
        /// </summary>
        public static void SetIsBadPolicy(string model) { Settings.SetValue("IS_BAD_POLICY", model); }

        /// <summary>The user's own API address prefixes (SetCustomApiPreUrl), or null when none is set.</summary>
        public static JObject GetCustomApiPreUrlInfo() { return sCustomConfigInfo.GetValue<JObject>(Settings.KEY_API_URL_PRE_CONFIG, null); }

        /// <summary>Whether the server's config lets the pages show Amazon payments.</summary>
        public static bool GetEnableViewAmazonPayment() { return sConfigInfo.GetValue("ENABLE_VIEW_AMAZON_PAYMENT", false); }

        /// <summary>The security page's address from the server's config (null when it gives none).</summary>
        public static string GetSecurityPageURL() { return sConfigInfo.GetValue<string>("SECURITY_PAGE_URL", null); }
        #endregion
    }
}
