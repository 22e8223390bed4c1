// Stand-in for the embedded browser window (a Chromium view hosted in a form), which this build
// lacks: its browsers are core processes (BrowserManagerModel). The page is played by what is painted
// on the form (its Paint event: what screenshots see) and by Page, which answers the scripts run in it.
// Made windows register with BrowserManager under their browser id.
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using SuperBrowser.Model.ImageFeature;
using SuperBrowser.Model.ImageList;
using SuperBrowserCommonShared.Browser;

namespace SuperBrowser.Model.Browser
{
    public class SBrowser : Form
    {
        private IBrowserDataProvider dataProvider;

        private BrowserProfile profile;

        private string scopeResult;

        /// <summary>the page's script side: script JSON in, result text out</summary>
        public Func<string, string> Page;

        public SBrowser(IBrowserDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
            profile = (BrowserProfile)BrowserManager.GetInstance().GetProfile().Clone();
            profile.Url = dataProvider.url;
            Size = new Size(profile.Width, profile.Height);
            BrowserManager.GetInstance().Add(this);
        }

        public Rectangle Rect => Bounds;

        public IBrowserDataProvider GetDataProvider()
        {
            return dataProvider;
        }

        public void SetDataProvider(IBrowserDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
        }

        public void GetBrowserProfile(Action<BrowserProfile> callback)
        {
            callback(profile);
        }

        public void ResetProfile(BrowserProfile profile)
        {
            this.profile = profile;
        }

        /// <summary>loads the profile's page; state 0 when done</summary>
        public void ResetBrowser(BrowserProfile profile, Action<int> callback)
        {
            this.profile = profile;
            callback(0);
        }

        public void ShowAtImageSpot(Rect rect)
        {
            Location = new Point(rect.X.Value, rect.Y);
            Size = new Size(rect.Width, rect.Height);
        }

        /// <summary>
        /// Runs script in the page and waits up to timeout ms; the result is also kept for GetScopeResult.
        /// </summary>
        public void invokeJavascriptSyncFunction(string script, Action<string> success, Action<int, string> failure, int timeout)
        {
            scopeResult = null;
            var page = Page;
            var run = Task.Run(() => page == null ? throw new InvalidOperationException("no page") : page(script));
            try
            {
                if (!run.Wait(timeout))
                {
                    failure(-1, "timeout");
                    return;
                }
            }
            catch (AggregateException e)
            {
                failure(-1, e.InnerException.Message);
                return;
            }
            scopeResult = run.Result;
            success(scopeResult);
        }

        public string GetScopeResult()
        {
            return scopeResult;
        }

        // the page keeps no browsing data or cache here
        public void clearBrowsingData()
        {
        }

        public void clearAllCache()
        {
        }

        /// <summary>the window's picture inside the width x height area at x, y</summary>
        public Bitmap CaptureRect(int width, int height, int x, int y)
        {
            using (var image = (Bitmap)BrowserScreenshot.ScreenShot(this))
            {
                var area = Rectangle.Intersect(new Rectangle(x, y, width, height), new Rectangle(Point.Empty, image.Size));
                return area.Width > 0 && area.Height > 0 ? image.Clone(area, image.PixelFormat) : null;
            }
        }
    }
}
