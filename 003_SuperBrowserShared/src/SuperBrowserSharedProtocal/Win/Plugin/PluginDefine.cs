namespace SuperBrowserSharedProtocal.Win.Plugin
{
    /// <summary>
    /// Built-in plugin template names (placeholder values: the code names them only).
    /// </summary>
    public static class PluginDefine
    {
        public const string APP_PLAZA_BUTTON = "appPlaza";
        public const string DEFAULT_TEMPLATE_TEXT_ACCOUNT = "{\"plugintype\":\"sbs_account\"}";
        public const string EXTENSION_ID_REPLACEMENT_PREFIX = "sb_extension_";
        public const string PLUGIN_MANAGER_BUTTON = "pluginManager";
        public const string UPDEAT_BUTTON = "update";
    }
}
