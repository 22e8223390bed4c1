namespace SuperBrowserCommonShared
{
    /// <summary>
    /// Names the built-in plugins share with their pages: setting keys, page paths and front-end data names
    /// (placeholder values: the code names them only).
    /// </summary>
    public static class ConstantCenter
    {
        /// <summary>
        /// Values are const, so they are compiled into every assembly that uses them; changing one
        /// needs those assemblies rebuilt too.
        /// </summary>
        public static class Constant
        {
            public const string ALL = "all";
            public const string PLUGIN_PASSWORD = "password";
            public const string QUERY = "query";
            public const string QUERY_SCRIPT = "script";
            public const string SHOW_IN_CHROME = "chrome";
            public const string SHOW_IN_IE = "ie";
            public const string TemplateShow = "show";
            public const string TemplateWeb = "website";
            public const string TypeTemplateStr = "template";
            /// <summary>
            /// Page file names relative to the plugin folder; the _GLOBAL entries are separate
            /// files, not a switch on the same page.
            /// </summary>
            public const string browserAppSpeedupPath = "speedup.html";
            public const string extesionManagerPath = "extension.html";
            public const string indexHtmlPath = "index.html";
            public const string indexHtmlPath_GLOBAL = "index_global.html";
            public const string pluginInstallToolHtmlPath = "install.html";
            public const string pwManageHtmlPath = "password.html";
            public const string pwManageHtmlPath_GLOBAL = "password_global.html";
            public const string shopReportHtmlPath = "report.html";
        }

        public static class DataTunnelKeyType
        {
            public const string APPSELECTUSE = "appSelectUse";
            public const string ATTRID = "attrId";
            public const string EXTENSION_CRM = "extensionCrm";
            public const string EXTENSION_WORKBENCH = "extensionWorkbench";
            public const string SHOW_PLUGIN_LIST_OF_SIDEBAR = "showPluginListOfSidebar";
            public const string SHOW_PLUGIN_LIST_OF_SIDEBAR_BOTTOM = "showPluginListOfSidebarBottom";
        }

        public static class ExtensionResource
        {
            /// <summary>
            /// A file name including the .zip extension, not a bare plugin name.
            /// </summary>
            public const string ACCOUNT_PLUGIN = "SBAccount.zip";
        }

        /// <summary>
        /// The producer and the front end must spell these names identically.
        /// </summary>
        public static class FrontEndDataName
        {
            public const string ClearShowPluginList = "clearShowPluginList";
            public const string RecommandPluginArray = "recommandPluginArray";
            public const string todoArray = "todoArray";
            public const string workbenchArray = "workbenchArray";
        }
    }
}
