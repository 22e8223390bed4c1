using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Model.Plugin;

namespace SuperBrowserShared.Model.Repair
{
    /// <summary>
    /// Self-help repair of a browser's built-in plugins: a plugin folder that fails its check is installed again.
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
            BuiltinPluginModel.Clear();
            new PluginInstallModel().Install(dataProvider, PluginConfig.GetAllBuiltinPlugInList());
        }
    }
}
