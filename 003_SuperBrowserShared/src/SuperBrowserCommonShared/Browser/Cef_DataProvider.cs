/*
 * Supplies one Chromium-core browser's identity, client identifiers and profile paths to the rest
 * of the program. Most members read the attached BrowserProfile and its StarBrowseInfo, so nearly
 * every value is null or empty until Profile is set. REBundle fills the raw fields before that
 * happens.
 */
namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// The data of one browser started through the CEF/Chromium core (made by REBundle).
    /// </summary>
    public class Cef_DataProvider : IBrowserDataProvider
    {
        public object BrowserIdData;
        public int RunType;
        public object StarInfo;
        public System.Drawing.Rectangle WorkingArea;
        public int BrowserType;

        public BrowserProgress.BrowserProfile Profile { get; set; }

        public BrowserDebugInfo DebugInfo { get; } = new BrowserDebugInfo();

        /// <summary>
        /// Prefers the profile's id. Before Profile is attached it falls back to the raw
        /// BrowserIdData that REBundle stored.
        /// </summary>
        public string BrowserId => Profile?.BrowserId ?? BrowserIdData?.ToString();

        // 插件所用的客户端信息：内核取自资料，分片即客户端
        public CoreType ClientCoreType => Profile?.CoreType ?? CoreType.Undefined;
        public string ClientId => SuperBrowserShared.Model.Plugin.ClientModel.ClientId;
        public string ClientShardId => ClientId;
        public string ClientShardIdBase64 => System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ClientShardId));
        /// <summary>
        /// Makes Base64 URL-safe by dropping padding and swapping characters. For example, client
        /// id "a" encodes to "YQ==", which becomes "YQ".
        /// </summary>
        public string ClientShardIdFormatBase64 => ClientShardIdBase64.TrimEnd('=').Replace('+', '-').Replace('/', '_');
        public string ClientVersion => SuperBrowserShared.Model.Plugin.ClientInfoCollectionModel.Instance.ClientVersion;
        /// <summary>
        /// Joins client and browser id; client "c1" with browser "42" gives "c1_42".
        /// </summary>
        public string ShardUniqId => $"{ClientShardId}_{BrowserId}";
        public bool EssentialEdit => false;
        /// <summary>
        /// A new instance is created on every read, from the start info's globalSetting, which may
        /// be null.
        /// </summary>
        public DataTunnelConfImp DataTunnelConfImp => new DataTunnelConfImp(Profile?.StarBrowseInfo?.globalSetting);
        public SuperBrowserShared.Model.Plugin.BrowserCWrapper Logger => SuperBrowserShared.Model.Plugin.BrowserCWrapper.Instance();

        // 资料目录下的各缓存目录（Chromium 的布局）
        private string UserData(string path) => Profile?.StarBrowseInfo?.UserDataPath == null ? null : System.IO.Path.Combine(Profile.StarBrowseInfo.UserDataPath, path);

        public string GetCachePath() => UserData("Default/Cache");

        public string GetCookiePath() => UserData("Default/Cookies");

        public string GetHistoryNewPath() => UserData("Default/History");

        public string GetLocalStoragePath() => UserData("Default/Local Storage");

        public string GetSessionStoragePath() => UserData("Default/Session Storage");

        public string GetThirdPartCookiePath() => UserData("Default/Extension Cookies");

        public string GetHostChromePath() => UserData("Default/Network");

        public string GetAppCachePath() => UserData("Default/Application Cache");

        public string GetGpuCachePath() => UserData("Default/GPUCache");

        public string GetSavingsCachePath() => UserData("Default/Service Worker");

        public string GetSaveImgPath() => UserData("Default/Images");

        public string GetWebSqlCachePath() => UserData("Default/databases");

        public string GetMediaCachePath() => UserData("Default/Media Cache");

        public string GetDeliLogPath() => UserData("Default/Logs");

        /// <summary>
        /// Unlike most paths, the shader cache and Crashpad sit at the user data root rather than
        /// under Default.
        /// </summary>
        public string GetGPUPath() => UserData("GrShaderCache");

        public string GetBlobPath() => UserData("Default/blob_storage");

        public string GetTrashPath() => UserData("Default/Trash");

        public string GetErrorLogPath() => UserData("Crashpad");

        public string GetBrowserCPDataTag()
        {
            // With no profile the duplicate part is empty, so browser "42" yields "42_" instead of
            // "42_0".
            return $"{BrowserId}_{Profile?.Duplicate}";
        }

        // 启动设置（StarBrowseInfo）
        public Newtonsoft.Json.Linq.JObject GetBrowserSettingInfo() => Profile?.StarBrowseInfo == null ? new Newtonsoft.Json.Linq.JObject() : Newtonsoft.Json.Linq.JObject.FromObject(Profile.StarBrowseInfo);

        public string localHistoryFile => null;

        // 退出时保留的 cookie 名：启动设置里未给出则无
        public System.Collections.Generic.List<string> GetCookieKeys(int exitedState, int sessionCookieExpired)
        {
            // Always returns a new empty list, whatever the state arguments are.
            return new System.Collections.Generic.List<string>();
        }
    }
}
