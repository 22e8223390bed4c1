namespace SuperBrowserCommonShared
{
    /// <summary>
    /// 进程内缓存数据
    /// </summary>
    public static class CachData
    {
        /// <summary>
        /// 应用标识，默认取应用名
        /// </summary>
        public static string AppId { get; set; } = ApplicationInfo.Name;
    }
}
