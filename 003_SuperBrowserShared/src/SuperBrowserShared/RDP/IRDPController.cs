using System;

namespace SuperBrowserShared.RDP
{
    /// <summary>
    /// 远程桌面控制器 (IRDPControllerFactory.CreateRDPController): runs one session of
    /// RemoteDesktopLauncher.exe and hands on the states it reports.
    /// </summary>
    public interface IRDPController
    {
        /// <summary>
        /// 最后报告的会话状态："connected"、"loginComplete"、"disconnected"，未报告时为 null
        /// </summary>
        string State { get; }

        /// <summary>
        /// 会话状态变化 (状态, 断开原因)
        /// </summary>
        event Action<string, int> StateChanged;

        /// <summary>
        /// 启动远程桌面窗口；找不到或无法启动 RemoteDesktopLauncher.exe 时返回 false
        /// </summary>
        bool Start();

        /// <summary>
        /// 关闭远程桌面窗口
        /// </summary>
        void Close();
    }
}
