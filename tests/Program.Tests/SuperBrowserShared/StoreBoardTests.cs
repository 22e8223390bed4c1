using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json.Linq;
using SuperBrowser.Model.Browser;
using SuperBrowser.Model.ImageFeature;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Network;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.ControlPanel;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    public class StoreBoardTests
    {
        // What StoreBoard.OnRunningBrowser drives for a running shop browser (the board itself holds its WPF
        // window, so Mono can't load it): the browser's window by id, the page's shop features from a script call,
        // the shop found on the window's screenshot, and the control panel's click routed back to the page.
        [Fact]
        public void RunningShopBrowser_ShopIsFoundOnItsScreenshotAndItsClickReachesThePage()
        {
            var provider = new Cef_DataProvider { Profile = new BrowserProgress.BrowserProfile("sb18-board", 0, new StarBrowseInfo("http://shop.example/")) { Status = 3 } };
            var methods = new List<string>();
            // Disposing the SBrowser takes it out of BrowserManager, so after the using block
            // GetBrowser finds nothing.
            using (new SBrowser(provider) { Size = new Size(400, 300) })
            {
                var browser = BrowserManager.GetInstance().GetBrowser(provider.id);
                // A red 40x30 rectangle at (300,200) in the 400x300 window is what the red
                // "#FF0000" feature has to match.
                browser.Paint += (s, e) => e.Graphics.FillRectangle(Brushes.Red, 300, 200, 40, 30);
                // The page records each script's method and answers every call with one shop whose
                // feature is red.
                browser.Page = script =>
                {
                    methods.Add((string)JObject.Parse(script)["method"]);
                    return new JObject { ["result"] = "[{\"shopId\":\"sb18-shop\",\"feature\":\"#FF0000\"}]" }.ToString();
                };
                browser.invokeJavascriptSyncFunction(new JObject { ["method"] = "ImageFeatureService.getSupportTypes" }.ToString(), r => { }, (s, m) => { }, 5000);
                var types = JsonHandler.ParseResult(browser.GetScopeResult()).GetValue("result").Value<string>();

                var shop = Assert.Single(ShopScoreManager.GetScore(BrowserScreenshot.ScreenShot(browser), types, out _));
                Assert.Equal(new Rectangle(300, 200, 40, 30), shop.bestMatch[0].bounds);
                // CaptureRect takes width, height, x, y: (40,30,300,200) copies the rectangle, and
                // (39,29) is its last pixel.
                Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), browser.CaptureRect(40, 30, 300, 200).GetPixel(39, 29).ToArgb());
                Assert.Same(provider, BrowserManager.GetInstance().Browsers.Find(m => m.id == "sb18-board"));

                ControlManager.GetInstance().Post(shop.shopId, action =>
                {
                    // Any action but "click" is refused, and so is a click while
                    // provider.TaskState is zero or less. A false return makes Send return false.
                    if (action != "click" || provider.TaskState <= 0) return false;
                    browser.invokeJavascriptSyncFunction(new JObject { ["method"] = "ImageFeatureService.clickImageInScreenShot" }.ToString(), r => { }, (s, m) => { }, 5000);
                    return true;
                });
                Assert.True(ControlManager.GetInstance().Send("sb18-shop", "click"));
                Assert.False(ControlManager.GetInstance().Send("sb18-shop", "close"));
                // Only the support-types query and the one click reached the page; "close" sent no
                // script.
                Assert.Equal(new[] { "ImageFeatureService.getSupportTypes", "ImageFeatureService.clickImageInScreenShot" }, methods);
            }
            Assert.Null(BrowserManager.GetInstance().GetBrowser("sb18-board"));
        }
    }
}
