using System.Threading;
using RaltaTiaCommonShared.Browser;
using CoreType = SuperBrowserCommonShared.Browser.CoreType;
using ZalteVo.Model;

namespace ZalteVo.Driver
{
    /// <summary>
    /// Starts a profile browser in intermediary mode, from a thread of its own.
    /// </summary>
    public static class StarNewThreadBrowseRunning
    {
        public static void TryRunWebBrowser(StarBrowseInfo browseInfo, IBrowserObserver observer)
        {
            new Thread(() => StarBrowseRunning.Run(browseInfo, observer, CoreType.Blink, starInfo => starInfo.isIntermediary = true)) { IsBackground = true }.Start();
        }
    }
}
