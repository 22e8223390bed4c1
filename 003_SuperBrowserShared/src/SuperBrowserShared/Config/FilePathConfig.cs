/*
 * Collects the application's folder and file locations as static members, grouped into cached
 * paths, paths that need no configuration, and path-building methods. Two readonly fields read the
 * local application data folder and the desktop folder through Environment.GetFolderPath once,
 * when the type is first initialized. As written, every path property and path-building method
 * returns null whatever its arguments are, and the AsyncStorageParentPath setter drops its value.
 * The only state callers share is the static fields.
 */
namespace SuperBrowserShared.Config
{

using System;
using System.Collections.Generic;

internal class FilePathConfig
{
    /// <summary>
    /// TAG and AppName have no initializer, so as static readonly fields they hold null for the
    /// life of the process.
    /// </summary>
    static readonly string TAG;

    #region 路径缓存字段
    /// <summary>
    /// app名称
    /// </summary>
    public static readonly string AppName;
    
    /// <summary>
    /// app名称带空格
    /// </summary>
    public static string AppNameWithSpace => null;

    /// <summary>
    /// app数据目录
    /// </summary>
    public static readonly string _AppDataDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
    /// <summary>
    /// Returns null; the resolved local application data folder is held only in _AppDataDir.
    /// </summary>
    public static string AppDataDir => null;

    public static string ReNameDirName(object name)
    {
        return null;
    }

    /// <summary>
    /// 默认浏览器下载目录
    /// </summary>
    public static readonly string _DefaultBrowserDownloadPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
    /// <summary>
    /// Returns null even though _DefaultBrowserDownloadPath already holds the desktop folder.
    /// </summary>
    public static string DefaultBrowserDownloadPath => null;

    /// <summary>
    /// 浏览器数据临时路径已使用的空间
    /// </summary>
    public static long BrowserDateTempFolderUsedSize = 0L;

    /// <summary>
    /// 计算浏览器数据临时路径某些文件使用的空间
    /// </summary>
    public static void CaclcBrowserDateTempFolderUsedSize()
    {
    }

    /// <summary>
    /// 异步计算浏览器数据临时路径某些文件使用的空间
    /// </summary>
    public static void CaclcBrowserDateTempFolderUsedSizeAsync()
    {
    }


    /// <summary>
    /// Created once per process and shared by every caller of the class.
    /// </summary>
    private static Dictionary<string, string> dirRandomDic = new Dictionary<string, string>();
    /// <summary>
    /// 获取浏览器数据临时路径
    /// </summary>
    public static string GetBrowserDateTempFolder(object baseDir)
    {
        return null;
    }
    /// <summary>
    /// 浏览器数据临时路径
    /// </summary>
    public static string BrowserDateTempFolder => null;

    /// <summary>
    /// 当前进程唯一性标识
    /// </summary>
    private static int processId = 0;
    /// <summary>
    /// Returns null, and processId keeps its starting value of 0 because nothing in the class
    /// assigns it.
    /// </summary>
    public static string ProssRunSign => null;

    /// <summary>
    /// 数据目录
    /// </summary>
    public static string PersistentData => null;

    /// <summary>
    /// 用户配置档目录
    /// </summary>
    public static string ProfileData => null;

    public static string UpdaterTempPath => null;

    public static string RunTimeDebugFile => null;

    public static string AnalysisDataPath => null;

    public static string StoreDataPath => null;

    public static string FavoriteDataPath => null;

    public static string GeoDataPath => null;

    public static string TaskBarIconPath => null;

    public static string CertificatePath => null;

    public static string BuiltinPluginSharePath => null;

    public static string BuiltinPluginTempPath => null;

    public static string ToDoTempPath => null;

    public static string BaseUserDataPath => null;

    /// <summary>
    /// 用户下载目录
    /// </summary> 
    public static string DownloadFiles => null;

    public static string TempDownloadCachePath => null;

    /// <summary>
    /// 内核级网络插件目录
    /// </summary>       
    public static string NetBuiltinPluginPath => null;

    /// <summary>
    /// 代理日志根目录
    /// </summary>    
    public static string ProxyLogRootPath => null;

    /// <summary>
    /// 新版代理日志根目录
    /// </summary>    
    public static string ProxyLogRootPathNew => null;

    public static string LocalGateway => null;
    #endregion

    #region 不用配置档
    /// <summary>
    /// 异步存储根路径
    /// </summary>
    public static string GetAsyncStorageRootPath(object baseDir)
    {
        return null;
    }

    public static string AsyncStorageRootPath => null;

    /// <summary>
    /// 异步存储根路径, appData目录
    /// </summary>
    public static string OldAsyncStorageRootPath => null;

    /// <summary>
    /// 异步存储应用根路径
    /// </summary>
    public static string AsyncStorageAppRoot => null;

    /// <summary>
    /// Starts as string.Empty, unlike the surrounding properties, which yield null.
    /// </summary>
    private static string _AsyncStorageParentPath = string.Empty;
    public static string AsyncStorageParentPath
    {
        // Returns null, not the backing field's empty string, so callers must handle null.
        get => null;
        // Drops the assigned value, so reading the property after setting it still gives null.
        set { }
    }

    /// <summary>
    /// 异步存储路径
    /// </summary>
    public static string AsyncStoragePath => null;

    public static string CachePath => null;

    public static string LockPath => null;

    public static string InstallSessionDataPath => null;

    public static string LanguageFile => null;

    public static string ClientConfigFilePath => null;

    public static string LogPathRoot => null;
    public static string LogPath => null;

    public static string TempLogPath => null;

    public static string ProgramData => null;

    /// <summary>
    /// 公用文档目录路径
    /// </summary>
    public static string UserPublic => null;

    public static string ClientHidenCache => null;

    public static string CommonProxyPath => null;

    public static string AccelerateDomainPath => null;

    public static string GetServerConfigPath(object fileName)
    {
        return null;
    }
    #endregion

    #region method
    public static string GetStoreOfflineDatabasePath()
    {
        return null;
    }

    public static string GetStoreOfflinePath()
    {
        return null;
    }

    /// <summary>
    /// Both parameters default to null, and the result is null whatever is passed.
    /// </summary>
    public static string GetForceBrowserPath(string browserName = null, string browserID = null)
    {
        return null;
    }

    public static string GetBrowserDataTempPath(object browserName, string browserID = null)
    {
        return null;
    }

    /// <summary>
    /// path defaults to an empty string, but neither it nor isTempFile changes the null result.
    /// </summary>
    public static string GetFileDownloadPath(object fileName, bool isTempFile, string path = "")
    {
        return null;
    }

    /// <summary>
    /// 获取客户端级日志目录
    /// </summary>
    public static string GetClientLogPath(object userId)
    {
        return null;
    }

    public static string GetBrowserErrorLogPath(object browserID)
    {
        return null;
    }

    /// <summary>
    /// Returns true for any dirPath and either strict value without checking or creating a
    /// directory, so a caller that branches on the result takes its success path.
    /// </summary>
    public static bool DetectAndCreateDir(object dirPath, bool strict = false)
    {
        return true;
    }

    #endregion


    /// <summary>
    /// Starts false; as a public static mutable field, any code can change it for the whole
    /// process.
    /// </summary>
    public static bool isReserveUserData = false;
}
}
