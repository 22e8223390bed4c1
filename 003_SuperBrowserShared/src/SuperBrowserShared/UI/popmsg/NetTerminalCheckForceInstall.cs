namespace SuperBrowserShared.UI.popmsg
{
    /// <summary>
    /// 终端管控检测：Close 立即结束检测并关闭加载窗
    /// </summary>
    public class NetTerminalCheckForceInstall
    {
        public NetTerminalCheckForceInstall(object owner) { }

        /// <summary>
        /// Closing also clears the client's loading window.
        /// </summary>
        public void Close()
        {
            ClientMain.ClearWindowLoading();
        }
    }
}
