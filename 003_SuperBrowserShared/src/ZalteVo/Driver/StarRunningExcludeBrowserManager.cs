using Newtonsoft.Json.Linq;
using SuperBrowserShared.Model;

namespace ZalteVo.Driver
{
    /// <summary>
    /// Starts an automation browser from the page's start info (the browser manager's launch settings
    /// with its browserId); no observer hears of it.
    /// </summary>
    public static class StarRunningExcludeBrowserManager
    {
        public static void RunWebBrowser(JObject startinfo)
        {
            var starInfo = startinfo.ToObject<StarBrowseInfo>();
            BrowserManagerModel.OpenWebBrowser(starInfo.BrowserId, REBundle.BrowserRunType, starInfo);
        }
    }
}
