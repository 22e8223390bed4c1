namespace SuperBrowserShared.Model.Plugin
{
    // 1688 搜图插件包名
    public static class SBSearch1688IconAlibabaPNameControlReal
    {
        /// <summary>
        /// The name includes the .zip extension.
        /// </summary>
        public const string PLUGIN_SEARCH_1688_ICON = "SBSearch1688.zip";
    }
}
