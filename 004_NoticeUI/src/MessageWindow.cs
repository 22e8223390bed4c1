using System.Windows;

namespace NoticeUI
{
    /// <summary>
    /// 承載 PageHost 的訊息視窗
    /// </summary>
    public class MessageWindow : Window
    {
    }
}
