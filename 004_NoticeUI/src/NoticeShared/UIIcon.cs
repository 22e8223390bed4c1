using System.Drawing;

namespace NoticeShared
{
    /// <summary>
    /// 圖示的點陣圖。第一個提交沒有圖示檔，這裡是 16x16 的空白佔位圖
    /// </summary>
    public class UIIcon
    {
        public Bitmap Bitmap { get; } = new Bitmap(16, 16);
    }
}
