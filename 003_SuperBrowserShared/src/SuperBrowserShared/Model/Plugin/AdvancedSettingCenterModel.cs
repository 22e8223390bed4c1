/*
 * Lists extensions two ways. Built-in plugins come from PluginConfig, filtered by an exclusion
 * list and by what PluginPath reports as installed. Per-core extension ids are read as the value
 * names under a current-user registry key. The account template is a fixed empty object.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;

namespace SuperBrowserShared.Model.Plugin
{
    /// <summary>
    /// The extension lists: the built-in ones from PluginConfig's list, the cores' own from the user's registry
    /// (HKCU Software\SuperBrowser\Extensions\&lt;core&gt;, one value per extension id).
    /// </summary>
    public class AdvancedSettingCenterModel
    {
        public static readonly AdvancedSettingCenterModel Instance = new AdvancedSettingCenterModel();

        // 内置插件列表；filterExtentionList 中的剔除，bFilterPluginFile 时只留已安装的
        public List<string> GetPluginExtensionList(IBrowserDataProvider dataProvider, List<string> filterExtentionList = null, bool bSpecialUse = false, bool bFilterPluginFile = true)
        {
            Dictionary<string, string> installed = PluginPath.Get();
            // Names in filterExtentionList are excluded; with bFilterPluginFile set, a name stays
            // only if its PluginPath.IdOf id is installed. For example, from ["a","b"] excluding
            // "b", "a" stays only when IdOf("a") is a key of installed.
            return PluginConfig.GetAllBuiltinPlugInList().Where(name => (filterExtentionList == null || !filterExtentionList.Contains(name)) && (!bFilterPluginFile || installed.ContainsKey(PluginPath.IdOf(name)))).ToList();
        }

        // 账号登录页的模板设置：空模板，故为插件模式
        public JObject GetPluginExtensionArrayJObject(string pluginName, string showIn)
        {
            // Returns {"template":{}} whatever the plugin name and place are.
            return new JObject { ["template"] = new JObject() };
        }

        public List<string> GetStarCoreExtentionPluginIdFromRegistry() => FromRegistry("StarCore");

        public List<string> GetIECoreExtentionPluginIdFromRegistry() => FromRegistry("IECore");

        public List<string> GetGoogleCoreExtentionPluginIdFromRegistry() => FromRegistry("GoogleCore");

        private static List<string> FromRegistry(string core)
        {
            // Returns null, not an empty list, when the core's key does not exist; disposing a
            // null key in using is allowed.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\SuperBrowser\Extensions\" + core))
                return key?.GetValueNames().ToList();
        }
    }
}
