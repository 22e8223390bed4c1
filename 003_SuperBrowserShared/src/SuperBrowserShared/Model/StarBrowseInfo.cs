/*
 * Carries the settings for one browser launch as a bag of public fields, most camelCase, which
 * Newtonsoft.Json reads and writes by member name. Fields that need a default other than the
 * type's zero use a private backing field behind a property. PascalCase [JsonIgnore] properties
 * wrap the same fields for code that reads them by those names, so each value appears only once in
 * JSON. A static helper percent-encodes a string byte by byte.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using System;
using System.Text;

namespace SuperBrowserShared.Model
{
    public class StarBrowseInfo
    {
        public int coreType;
        public string launchUrl = null;
        public string platformUrl = null;
        public bool onlyCompareHost = false;
        public bool isIntermediary = false;
        public bool isWebRTC = false;
        public bool autoRunBrowser = false;
        public string xhrDataPath = null;
        public bool isHeadless = false;
        public bool isCrmAuth = false;
        public bool isNewTab = false;
        public bool isDemo = false;
        public string userData = null;
        public bool isPromptForDownload = false;
        /// <summary>
        /// Both this public field and the windowRatio property are serialized, so JSON carries the
        /// same number under "_windowRatio" and "windowRatio".
        /// </summary>
        public int _windowRatio = 0;

        
        private bool _privacyMode = false;

        public int windowRatio
        {
            get { return _windowRatio; }
            set { _windowRatio = value; }

        }
        /// <summary>
        /// With no getter, Json.NET can fill this on deserialization but never writes it out, and
        /// other code cannot read the value back through it.
        /// </summary>
        public bool privacyMode
        {   // 无痕模式
            set
            {
                _privacyMode = value;
            }

        }
        /// <summary>
        /// Defaults to true, unlike most flags here.
        /// </summary>
        private bool _isSimple = true;
        public bool isSimple
        {
            get { return _isSimple; }
            set{_isSimple = value;}

        }
        public bool isWebDriverReadOnlyMode = false;
        public bool isWaitPluginUpdate = false;

        /// <summary>
        /// The private backing field is skipped by Json.NET, so only the "isLoadCookie" key
        /// appears; it defaults to true.
        /// </summary>
        private bool _isLoadCookie = true;
        public bool isLoadCookie
        {
            get { return _isLoadCookie; }
            set { _isLoadCookie = value; }

        }
        /// <summary>
        /// Also defaults to true.
        /// </summary>
        private bool _isCookieFiterBySid = true;


        public bool isCookieFiterBySid
        {
            get { return _isCookieFiterBySid; }
            set { _isCookieFiterBySid = value; }

        }

        public int debuggPort = 0;      // 补充代理端口对应的cef调试端口， 用于客户端链接
        public string forceDownloadPath = null; // 遇到下载，自动保存在指定路径下

        private bool _isLoadPlugin = true;
        public bool isLoadPlugin
        {
            get { return _isLoadPlugin; }
            set { _isLoadPlugin = value; }

        }

        public bool isRemoteRrojection = false;     // 是否需要请求远程的尺寸数据等
        public JArray enabledUrls;   // 用于限制打开的地址

        public bool isRPAClientControl = false; // 是否使用rpa实例的位置进行直接控制
        public int webControl = 0;    // 1 鼠标， 2键盘 ，3 滚动事件(后端接受6开始的控制)

        public string browserRunModel =null; // 浏览器的启动模式， 如 attack, action等
        public JArray pluginIdList = null;   // 限制浏览器加载的加载的插件ID列表
        /// <summary>
        /// Without a string converter Json.NET writes this enum as its number, 0 or 1.
        /// </summary>
        public enum PluginIDType
        {
            version_id = 0,
            plugin_id = 1

        }
        /// <summary>
        /// Defaults to plugin_id, which is 1.
        /// </summary>
        public PluginIDType pluginIdType = PluginIDType.plugin_id;
        public string profileTag = "default";     // 指定载入的Profile标签
        public string controlSource = null;         // 控制源
        public JArray internalPluginList = null;   // 内置插件列表

        public JArray proxyTagFiter = null;      // 代理路由标签只有匹配的才生效， 为空不生效， null生效
        public bool forceSuperProxy = false;        // 强制使用超级路由标签
        /// <summary>
        /// Nested type; its two fields are serialized as an object under "injectJsInfo".
        /// </summary>
        public class InjectJsSetting
        {
            public string url = null;
            public string username = null;

        }

        public InjectJsSetting injectJsInfo = null;


        // 操作权限
        public class FuncPermission
        {
            public bool runWithClean = false;   // 启动前清空profile文件
            public bool checkEnvID = false;     // 启动前检查 环境iD的标记
            public bool loadCookie = true;
            public bool uploadCookie = false;
            public bool loadProfile = false;
            public bool uploadProfile = false;
            public bool loadFavorite = false;
            public bool uploadFavorite = false;
            public bool loadHistory = false;
            public bool uploadHistory = false;
        }

        /// <summary>
        /// Null unless set, so code reading the permission flags has to check for null first.
        /// </summary>
        public FuncPermission funcPermission = null;    // 操作权限

        private int _cookieTypeLoad = 0;
        /// <summary>
        /// Same backing-field pattern as above, with a default of 0.
        /// </summary>
        public int cookieTypeLoad
        {   // cookie模式, 除非需要用到外部/cookie, 如 downloadCTB缓存
            // 0默认cookie; 1:传入cookie; 
            get { return _cookieTypeLoad; }
            set { _cookieTypeLoad = value; }

        }

        private int _cookieTypeSave = 0;
        public int cookieTypeSave
        {   // cookie模式, 除非需要用到外部cookie , 如 download cookie
            // 0使用默认cookie文件
            get { return _cookieTypeSave; }
            set { _cookieTypeSave = value; }

        }
        public bool forceDownloadCompleted;

        private bool _enableNoSandbox = false;

        /// <summary>
        /// The JSON key is "noSandbox", not the backing field's name.
        /// </summary>
        public bool noSandbox
        {
            get { return _enableNoSandbox; }
            set { _enableNoSandbox = value; }

        }
        // The names the manager reads (PascalCase over the camelCase keys above) and what it sets before a launch
        [JsonIgnore] public CoreType CoreType { get { return (CoreType)coreType; } set { coreType = (int)value; } }
        /// <summary>
        /// These wrappers store nothing of their own. [JsonIgnore] keeps them out of JSON so the
        /// camelCase field is the only key. CoreType above casts the stored int, so any number
        /// converts, even one the enum does not name.
        /// </summary>
        [JsonIgnore] public string LaunchUrl { get { return launchUrl; } set { launchUrl = value; } }
        [JsonIgnore] public bool IsNewTab { get { return isNewTab; } set { isNewTab = value; } }
        /// <summary>
        /// Serialized under "BrowserId"; Id below reads and writes this same field.
        /// </summary>
        public string BrowserId;
        // The profile's id and account the built-in plugins are chosen for; (CRM visible, …)
        [JsonIgnore] public string Id { get { return BrowserId; } set { BrowserId = value; } }
        /// <summary>
        /// Created up front, so ClientInfo.UserId can be reached without a null check.
        /// </summary>
        public ClientInfoData ClientInfo = new ClientInfoData();
        /// <summary>
        /// Starts as (true, true); a Tuple is immutable, so changing a rule means assigning a new
        /// Tuple.
        /// </summary>
        public Tuple<bool, bool> UserInfoSimpleRules = Tuple.Create(true, true);
        public class ClientInfoData
        {
            public string UserId;
        }
        public JObject ProxyInfo;
        public string AppExePath;
        public string SyAppPath;
        public string UserDataPath;
        public bool UserDataPathIsDef;
        public int Closeie;
        public string VPNUnique;
        public JObject globalSetting;
        public object DomainWhiteRules;
        public string ResourceHashVersion;
        public string ExchangeNodeUrl;
        public int EasyOpenType;
        public bool APIClearUserDataKeepCookie;
        public bool APIClearUserDataKeepCookieSID;
        public JObject APIClearUserDataInfo;
        public JObject clearTypes;
        public bool clear_history;
        public bool clear_cache;
        public bool clear_cookie;
        public string clearUserDataString;

        /// <summary>
        /// Sets only launchUrl, which may be omitted and then stays null; every other member keeps
        /// its initializer.
        /// </summary>
        public StarBrowseInfo(string launchUrl = null)
        {
            this.launchUrl = launchUrl;
        }

        /// <summary>   新建一个启动源
        /// </summary>
        public static StarBrowseInfo NewStarBrowseInfo(JObject starInfoData)
        {         
            return null;
        }

        public JObject GetJsonData()
        {          
            return null;
        }
        /// <summary>
        /// Escapes every UTF-8 byte, letters and digits included, as lowercase hex. "a" gives
        /// "%61", "é" (bytes C3 A9) gives "%c3%a9", and "" gives "". A null string makes
        /// Encoding.GetBytes throw ArgumentNullException.
        /// </summary>
        public static string UrlEncode(string str)

        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            byte[] byteArr = System.Text.Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < byteArr.Length; i++)
            {
                // Convert.ToString(byte, 16) drops the leading zero, so PadLeft restores two
                // digits: 0x0A becomes "a" and then "0a".
                sb.Append(@"%" + Convert.ToString(byteArr[i], 16).PadLeft(2, '0'));
            }
            return (sb.ToString());

        }

    }
}
