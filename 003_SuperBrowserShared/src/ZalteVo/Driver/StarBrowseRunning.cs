using System;
using Newtonsoft.Json.Linq;
using RaltaTiaCommonShared.Browser;
using CoreType = SuperBrowserCommonShared.Browser.CoreType;
using SuperBrowserShared.Model;
using StarBrowseInfo = ZalteVo.Model.StarBrowseInfo;

namespace ZalteVo.Driver
{
    /// <summary>
    /// Starts a profile browser: the browser manager opens the installed core on the profile, with its
    /// first page and proxy, and the observer hears whether it opened.
    /// </summary>
    public static class StarBrowseRunning
    {
        class DataProvider : IBrowserDataProvider
        {
            public string BrowserId { get; set; }
            public CoreType CoreType { get; set; }
        }

        public static void RunWebBrowser(StarBrowseInfo browseInfo, IBrowserObserver observer)
        {
            Run(browseInfo, observer, CoreType.Blink, null);
        }

        /// <summary>Opens the profile on that core; set adjusts the manager's launch settings first.</summary>
        internal static void Run(StarBrowseInfo browseInfo, IBrowserObserver observer, CoreType coreType, Action<SuperBrowserShared.Model.StarBrowseInfo> set)
        {
            var starInfo = new SuperBrowserShared.Model.StarBrowseInfo(browseInfo.LaunchUrl)
            {
                BrowserId = browseInfo.BrowserId,
                UserDataPath = browseInfo.BrowserId,
                CoreType = coreType,
                IsNewTab = browseInfo.IsNewTab,
                ProxyInfo = browseInfo.ProxyInfo == null ? null : JObject.FromObject(browseInfo.ProxyInfo),
            };
            set?.Invoke(starInfo);
            var provider = new DataProvider { BrowserId = browseInfo.BrowserId, CoreType = coreType };
            if (BrowserManagerModel.OpenWebBrowser(browseInfo.BrowserId, REBundle.BrowserRunType, starInfo))
                observer?.OnOpenSucceedBrowser(provider);
            else
                observer?.OnOpenFailureBrowser(provider, -1, "open the browser failed", null);
        }
    }
}
