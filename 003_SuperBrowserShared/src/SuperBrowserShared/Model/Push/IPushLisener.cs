namespace SuperBrowserShared.Model.Push
{
    /// <summary>
    /// 推送连接的回调：连上、出错（含服务器关闭）、收到消息
    /// </summary>
    public interface IPushLisener
    {
        delegate void OpenHandler();
        delegate void CloseHandler(string reason);
        delegate void SendHandler(string message);

        void OnContented();

        /// <summary>
        /// A server close also arrives here, not through a separate callback.
        /// </summary>
        void OnError(string errmsg);

        void OnMessage(string message);
    }
}
