using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserControl.Control;

namespace SuperBrowserShared.Model.Plugin
{
    /// <summary>
    /// Installs a browser's built-in plugins before its launch: each package is brought up to date in the client's
    /// plugin folder (PluginInfoUpdateTool), the good ones are loaded (BuiltinPluginModel.AutoLoadBuiltinPlugin),
    /// and their version folders are what the browser loads.
    /// </summary>
    public class PluginInstallModel
    {
        public List<string> Install(IBrowserDataProvider dataProvider, IEnumerable<string> pluginNames, JObject pInfo = null)
        {
            string root = SuperPathDefine.Get().BrowserUserRootPath(dataProvider.ClientShardId);
            List<string> installed = pluginNames.Where(name => name != null).Distinct().Where(name => PluginInfoUpdateTool.GetInstance().CheckIfNeedUpdateOrPluginZipExist(name, root)).ToList();
            BuiltinPluginModel.AutoLoadBuiltinPlugin(dataProvider, pInfo ?? new JObject(), null, installed, out _);
            return installed.Select(name => BuiltinPluginModel.GetPluginPath(name, dataProvider)).Where(path => path != null).Select(Path.GetDirectoryName).ToList();
        }
    }
}
