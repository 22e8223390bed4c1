using SuperBrowserShared.Notice;

namespace SuperBrowserShared.UI
{
    /// <summary>
    /// 强提醒弹窗：任务与机器人提醒经通知弹窗显示
    /// </summary>
    public class ForcePopupWindow
    {
        /// <summary>
        /// Goes through the same toast path as every other notice, with no window of its own.
        /// </summary>
        public void Impl_SendToUI(NoticeInfo info)
        {
            Notification.ShowToastNotification(info);
        }
    }
}
