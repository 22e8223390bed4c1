using System.Windows.Media;

namespace NoticeShared
{
    public static class BrushExtensions
    {
        public static SolidColorBrush ToBrush(this Color color)
        {
            return new SolidColorBrush(color);
        }

        /// <summary>
        /// "#RRGGBB" / "#AARRGGBB" 或顏色名稱
        /// </summary>
        public static SolidColorBrush ToBrush(this string hex)
        {
            // Text that isn't a color name or a hex value throws rather than giving a default
            // brush.
            return ((Color)ColorConverter.ConvertFromString(hex)).ToBrush();
        }
    }
}
