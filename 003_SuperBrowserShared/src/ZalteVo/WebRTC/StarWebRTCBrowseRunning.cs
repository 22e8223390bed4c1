using RaltaTiaCommonShared.Browser;
using CoreType = SuperBrowserCommonShared.Browser.CoreType;
using ZalteVo.Driver;
using ZalteVo.Model;

namespace ZalteVo.WebRTC
{
    /// <summary>
    /// Starts a profile browser in WebRTC mode.
    /// </summary>
    public static class StarWebRTCBrowseRunning
    {
        public static void RunWebBrowser(StarBrowseInfo browseInfo, IBrowserObserver observer)
        {
            // Always uses the Blink core. The callback sets isWebRTC on the star info.
            StarBrowseRunning.Run(browseInfo, observer, CoreType.Blink, starInfo => starInfo.isWebRTC = true);
        }
    }
}
