using SuperBrowserCommonShared.Browser;

namespace SuperBrowserShared.Model.Plugin
{
    /// <summary>
    /// The plugin update watchdog: it watches once a plugin has been installed through the update mechanism;
    /// no core is on the local white list (exclusive cores) here.
    /// </summary>
    public class DatCode9527FromSuperbsWatchdog
    {
        public static readonly DatCode9527FromSuperbsWatchdog Instance = new DatCode9527FromSuperbsWatchdog();

        public bool HasWatched()
        {
            return PluginPath.Get().Count > 0;
        }

        public bool IsLocalWhiteList(IBrowserDataProvider dataProvider)
        {
            return false;
        }

        public bool IsProhibitedByLocalWhiteList(object dataProvider)
        {
            return IsLocalWhiteList(dataProvider as IBrowserDataProvider);
        }
    }
}
