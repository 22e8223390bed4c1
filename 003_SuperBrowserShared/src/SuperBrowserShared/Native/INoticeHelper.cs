namespace SuperBrowserShared.Native
{
    /// <summary>
    /// 通知助手接口 (implemented by WinSuperBrowserShared.NoticeClientModel). Its
    /// Send(NoticeInfo, int) joins when the notice type it carries is in the build.
    /// </summary>
    public interface INoticeHelper
    {
        void Start();

        void Stop();

        bool StartApp(string appName, string clientPipeName, int type);

        void StopApp(string appName);
    }
}
