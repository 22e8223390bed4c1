namespace SuperBrowserShared.Native
{
    /// <summary>
    /// 通知助手接口 (implemented by WinSuperBrowserShared.NoticeClientModel).
    /// </summary>
    public interface INoticeHelper
    {
        void Start();

        void Stop();

        bool StartApp(string appName, string clientPipeName, int type);

        void StopApp(string appName);

        /// <summary>
        /// Callers that omit trytime get 5; Notification.ShowToastNotification is one such caller.
        /// </summary>
        void Send(NoticeShared.NoticeInfo info, int trytime = 5);
    }
}
