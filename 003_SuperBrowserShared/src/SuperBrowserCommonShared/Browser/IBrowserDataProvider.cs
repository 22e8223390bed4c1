namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// A browser session's data; only the members called so far.
    /// </summary>
    public interface IBrowserDataProvider
    {
        string BrowserId { get; }

        /// <summary>The running profile and its debugging endpoint</summary>
        BrowserProgress.BrowserProfile Profile { get; set; }

        BrowserDebugInfo DebugInfo { get; }

        string GetBrowserCPDataTag();

        /// <summary>The browser's settings, sent with its cache items (BrowserCache)</summary>
        Newtonsoft.Json.Linq.JObject GetBrowserSettingInfo();

        /// <summary>a history file to load into the profile (BrowserHistoryModel); null without one</summary>
        string localHistoryFile { get; }

        /// <summary>the profile's cache and data folders, cleared when the browser closes (AutoClearDataModel)</summary>
        string GetCachePath();
        string GetCookiePath();
        string GetHistoryNewPath();
        string GetLocalStoragePath();
        string GetSessionStoragePath();
        string GetThirdPartCookiePath();
        string GetHostChromePath();
        string GetAppCachePath();
        string GetGpuCachePath();
        string GetSavingsCachePath();
        string GetSaveImgPath();
        string GetWebSqlCachePath();
        string GetMediaCachePath();
        string GetDeliLogPath();
        string GetGPUPath();
        string GetBlobPath();
        string GetTrashPath();
        string GetErrorLogPath();

        /// <summary>The client and core the built-in plugins are made for</summary>
        CoreType ClientCoreType { get; }
        string ClientId { get; }
        string ClientShardId { get; }
        string ClientShardIdBase64 { get; }
        string ClientShardIdFormatBase64 { get; }
        string ClientVersion { get; }
        string ShardUniqId { get; }
        bool EssentialEdit { get; }
        DataTunnelConfImp DataTunnelConfImp { get; }
        SuperBrowserShared.Model.Plugin.BrowserCWrapper Logger { get; }

        /// <summary>names of the cookies kept for an exit state</summary>
        System.Collections.Generic.List<string> GetCookieKeys(int exitedState, int sessionCookieExpired);
    }
}
