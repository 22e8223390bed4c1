using System.Drawing;

namespace NoticeShared
{
    /// <summary>
    /// 圖示的點陣圖：16x16 的空白佔位圖
    /// </summary>
    public class UIIcon
    {
        public Bitmap Bitmap { get; } = new Bitmap(16, 16);
    }
}
