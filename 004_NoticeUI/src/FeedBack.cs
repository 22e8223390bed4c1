using System;
using System.Windows.Controls;

namespace NoticeUI
{
    /// <summary>
    /// PageHost 的反饋頁；點擊後呼叫 onDone（關閉視窗）
    /// </summary>
    public class FeedBack : ContentControl
    {
        public FeedBack(Action onDone)
        {
            // Fires on mouse release over this control. A null onDone does nothing.
            MouseLeftButtonUp += (s, e) => onDone?.Invoke();
        }
    }
}
