/*
 * Gives the plugin code its update address and its sidebar plugin name lists. The address is built
 * from the QUAVITIX server URL, and the lists come from PluginConfig, chosen by data-tunnel key.
 */
using System.Collections.Generic;
using SuperBrowserCommonShared;

namespace SuperBrowserShared.Model.Plugin
{
    /// <summary>
    /// The plugin update address (the QUAVITIX server's /plugin/update, a placeholder path) and the plugin lists by name.
    /// </summary>
    public class NetControlInfoCollectionModel
    {
        public static readonly NetControlInfoCollectionModel Instance = new NetControlInfoCollectionModel();

        public string GetCurUpdateUrl(int type)
        {
            // If reading the server URL throws, the method gives null, the same as when no host is
            // set.
            try
            {
                string host = SuperBrowserShared.Network.QUAVITIXServerAPI.URL;
                // A trailing "/" on the host is dropped, so the path joins with exactly one slash.
                return string.IsNullOrEmpty(host) ? null : host.TrimEnd('/') + "/plugin/update";
            }
            catch (System.Exception)
            {
                // 服务地址尚未载入
                return null;
            }
        }

        // 侧边栏（底部）的插件名列表
        public List<string> HasConfNameKeyMapValueList(string key)
        {
            // Any key other than the two sidebar keys gives null.
            return key == ConstantCenter.DataTunnelKeyType.SHOW_PLUGIN_LIST_OF_SIDEBAR ? PluginConfig.GetSidebarBuiltinPlugInList()
                : key == ConstantCenter.DataTunnelKeyType.SHOW_PLUGIN_LIST_OF_SIDEBAR_BOTTOM ? PluginConfig.GetSidebarBottomBuiltinPlugInList() : null;
        }

        // 星核扩展 id 中的浏览器 id 占位
        public string ToDealWithEncardedPluginId(string pluginId, object browserId)
        {
            // Replaces every "{id}" in the id; a null browserId removes the placeholders instead.
            return pluginId.Replace("{id}", browserId?.ToString());
        }
    }
}
