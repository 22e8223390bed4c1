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
            NativeIMP.NoticeHelper?.Send(new NoticeShared.NoticeInfo
            {
                Action = info.OperateUrl,
                MessageId = info.Id,
                Title = info.Title,
                Content = info.Content,
                TimeString = info.Date,
                NoticeType = info.PushType == null ? NoticeShared.MessageType.Information : NoticeShared.MessageType.Todo
            });
        }
    }
}
