using SuperBrowserShared.Native;
using SuperBrowserShared.Notice;

namespace SuperBrowserShared.UI
{
    /// <summary>
    /// 推送通知交给通知弹窗（NativeIMP.NoticeHelper：NoticeClientModel）
    /// </summary>
    public static class Notification
    {
        public static void ShowToastNotification(NoticeInfo info)
        {
            // Nothing is sent when no NoticeHelper is registered. Fields the NoticeShared form
            // lacks, such as Icon and Priority, are dropped.
            NativeIMP.NoticeHelper?.Send(new NoticeShared.NoticeInfo
            {
                Action = info.OperateUrl,
                MessageId = info.Id,
                Title = info.Title,
                Content = info.Content,
                TimeString = info.Date,
                // 推送（含待办提醒）只有纯文本，没有待办卡片要的 JSON 字段与按钮，都按一般通知显示
                NoticeType = NoticeShared.MessageType.Information
            });
        }
    }
}
