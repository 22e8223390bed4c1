using System;
using System.Windows.Controls;

namespace NoticeUI
{
    /// <summary>
    /// PageHost 的頁面；顯示後呼叫 onShown（收起上一頁）
    /// </summary>
    public class Course : ContentControl
    {
        public Course(Action onShown)
        {
            // Loaded can fire again when the control is re-added to the tree, so onShown may run
            // more than once.
            Loaded += (s, e) => onShown?.Invoke();
        }
    }
}
