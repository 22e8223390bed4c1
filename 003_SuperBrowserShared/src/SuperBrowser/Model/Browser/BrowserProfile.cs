using System;

namespace SuperBrowser.Model.Browser
{
    /// <summary>
    /// A browser window's layout and page: its size, the board's thumbnail scale, where an enlarged
    /// window starts across the screen (courseX, a fraction of its width) and the page it shows.
    /// </summary>
    public class BrowserProfile : ICloneable
    {
        public int Width = 1280;

        public int Height = 800;

        public double Scale = 0.25;

        public double courseX;

        public bool HasImageRightToLeft;

        public string Url;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
