using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;

namespace SuperBrowserShared.Model.Plugin
{
    /// <summary>
    /// Software settings of the built-in plugins: a plugin page's root is its extension URL, named by the plugin's id
    /// (PluginPath.IdOf of its package); the script centre has no address.
    /// </summary>
    public class SoftwareConfigCenterModel
    {
        public static readonly SoftwareConfigCenterModel Instance = new SoftwareConfigCenterModel();

        public string GetValue(string key)
        {
            return key != null && key.EndsWith(".zip") ? "chrome-extension://" + PluginPath.IdOf(key) : null;
        }

        // 账号插件模板：spInfo 自带的模板
        public string GetPluginTemplateString(JObject spInfo, IBrowserDataProvider dataProvider)
        {
            return spInfo?["pluginTemplate"]?.ToString();
        }
    }
}
