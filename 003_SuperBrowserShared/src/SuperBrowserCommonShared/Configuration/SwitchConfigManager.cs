namespace SuperBrowserCommonShared.Configuration
{
    /// <summary>
    /// Consts are compiled into callers, so every caller must be rebuilt when a value here changes.
    /// </summary>
    public static class SwitchConfigManager
    {
        /// <summary>版本号：ERP 接口的 apiVersion</summary>
        public const string API_VER = "1";
    }
}
