using System.Collections.Generic;
using System.IO;
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Browser;
using SuperBrowserShared.Model.Plugin;

namespace SuperBrowserShared.Model.Repair
{
    /// <summary>
    /// Self-help repair of a browser's built-in plugins: the plugin whose folder (&lt;name&gt;/plugin&lt;ms&gt;) fails its check
    /// is installed again, and its new folder takes the old one's place in the browser's plugin folders.
    /// </summary>
    public class SelfHelpRepairModel
    {
        private readonly IBrowserDataProvider dataProvider;

        public SelfHelpRepairModel(IBrowserDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
        }

        public void RepairPlugin(string pluginPath)
        {
            dataProvider.Logger.Log(nameof(SelfHelpRepairModel), "repair " + pluginPath);
            string name = Path.GetFileName(Path.GetDirectoryName(pluginPath)) + ".zip";
            List<string> paths = (dataProvider as IBrowserDataProviderbase)?.GetBuiltinPluginPaths();
            foreach (string path in new PluginInstallModel().Install(dataProvider, new[] { name }))
            {
                int index = paths == null ? -1 : paths.IndexOf(pluginPath);
                if (index >= 0)
                    paths[index] = path;
            }
        }
    }
}
