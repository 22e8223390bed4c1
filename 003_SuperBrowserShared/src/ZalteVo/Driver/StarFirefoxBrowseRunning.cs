using RaltaTiaCommonShared.Browser;
using CoreType = SuperBrowserCommonShared.Browser.CoreType;
using ZalteVo.Model;

namespace ZalteVo.Driver
{
    /// <summary>
    /// Starts a profile browser on the Firefox core.
    /// </summary>
    public static class StarFirefoxBrowseRunning
    {
        public static void RunWebBrowser(StarBrowseInfo browseInfo, IBrowserObserver observer)
        {
            StarBrowseRunning.Run(browseInfo, observer, CoreType.FireFox, null);
        }
    }
}
