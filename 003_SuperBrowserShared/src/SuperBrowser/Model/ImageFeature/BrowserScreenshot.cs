using System;
using System.Drawing;
using SuperBrowser.Model.Browser;

namespace SuperBrowser.Model.ImageFeature
{
    public static class BrowserScreenshot
    {
        /// <summary>
        /// The browser window's picture (drawn on its own thread when it has one).
        /// </summary>
        public static Image ScreenShot(SBrowser browser)
        {
            Func<Image> draw = () =>
            {
                var bitmap = new Bitmap(browser.Width, browser.Height);
                browser.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                return bitmap;
            };
            return browser.InvokeRequired ? (Image)browser.Invoke(draw) : draw();
        }
    }
}
