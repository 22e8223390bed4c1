using System.IO;

namespace SuperBrowserShared.Model.Plugin
{
    /// <summary>
    /// The built-in plugins' folders (under SuperBrowserAppInfo.Root) and the setting keys of their pages,
    /// which are the plugins' package names (SoftwareConfigCenterModel gives each page's root).
    /// </summary>
    public class SuperPathDefine
    {
        /// <summary>
        /// These alias BuiltinPluginModel's constants, so their values are fixed when this assembly
        /// is compiled.
        /// </summary>
        public const string SB_CRM_CONF_PATH = BuiltinPluginModel.SBCRMPName;
        public const string SB_ENV_INDEX_HTML_ROOT = BuiltinPluginModel.SBEnvName;
        public const string SB_HELP_CONF_PATH = BuiltinPluginModel.SBHelpPName;
        public const string SB_MESSAGE_WORKBENCH_CONF_PATH = BuiltinPluginModel.SBMessagePName;
        public const string SB_PASSWORD_CONF_PATH = BuiltinPluginModel.SBPasswordPName;
        public const string SB_REPORT_CONF_PATH = BuiltinPluginModel.SBShopPName;
        public const string SB_SYS_CONF_PATH = BuiltinPluginModel.SBSettingPName;
        public const string SB_WORKBENCH_CONF_PATH = BuiltinPluginModel.SBWorkbenchPName;
        public const string SB_WORKBENCH_SHOP_REPORT_CONF_PATH = BuiltinPluginModel.SBShopReportPName;

        private static readonly SuperPathDefine instance = new SuperPathDefine();

        public static SuperPathDefine Get()
        {
            return instance;
        }

        // 插件包下载目录（每个客户端一个）
        public string BrowserUserRootPath(string clientId)
        {
            // A null clientId uses the current client's id, for example Root\plugins\<id>. The
            // folder is created on every call so callers can write to it at once.
            string path = Path.Combine(DocumentRootPath(), "plugins", clientId ?? ClientModel.ClientId);
            Directory.CreateDirectory(path);
            return path;
        }

        public string DocumentRootPath()
        {
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(SuperBrowserAppInfo.Root);
            return SuperBrowserAppInfo.Root;
        }
    }
}
