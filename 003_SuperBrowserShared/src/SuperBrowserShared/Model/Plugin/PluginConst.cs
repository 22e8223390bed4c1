namespace SuperBrowserShared.Model.Plugin
{
    // 账号登录插件包名
    public static class PluginConst
    {
        /// <summary>
        /// This is a const, so its value is compiled into callers; changing it means rebuilding
        /// them.
        /// </summary>
        public const string PLUGIN_ACCOUNTLOGIN = "SBAccountLogin.zip";
    }
}
