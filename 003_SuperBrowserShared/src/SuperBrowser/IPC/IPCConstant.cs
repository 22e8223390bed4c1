namespace SuperBrowser.IPC
{
    /// <summary>
    /// 进程间通迅(B/S) - 模式使用的数据结构和枚举
    /// </summary>
    public static class IPCConstant
    {
        /// <summary>
        /// 窗口显示消息
        /// </summary>
        public const int WM_SHOWWINDOW = 0x00000018;

        /// <summary>
        /// 进程间传递数据消息
        /// </summary>
        public const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// 窗口会话状态发生变化
        /// </summary>
        public const int WM_WTSSESSION_CHANGE = 0x02B1;

        /// <summary>
        /// 通知参考 - WTSRegisterSessionNotification -
        /// 仅仅对当前会话进行通知
        /// </summary>
        public const int NOTIFY_FOR_THIS_SESSION = 0x00000000;

        /// <summary>
        /// 通知参考 - WTSRegisterSessionNotification -
        /// 对所有会话进行通知
        /// </summary>
        public const int NOTIFY_FOR_ALL_SESSIONS = 0x00000001;

        /// <summary>
        /// 通信话连接到控制台
        /// </summary>
        public const int WTS_CONSOLE_CONNECT = 0x1;

        /// <summary>
        /// 通信话从控制台断开
        /// </summary>
        public const int WTS_CONSOLE_DISCONNECT = 0x2;

        /// <summary>
        /// 远程连接
        /// </summary>
        public const int WTS_REMOTE_CONNECT = 0x3;

        /// <summary>
        /// 远程连接断开
        /// </summary>
        public const int WTS_REMOTE_DISCONNECT = 0x4;

        /// <summary>
        /// 登入进行会话
        /// </summary>
        public const int WTS_SESSION_LOGON = 0x5;

        /// <summary>
        /// 离开会话
        /// </summary>
        public const int WTS_SESSION_LOGOFF = 0x6;

        /// <summary>
        /// 会话被锁定
        /// </summary>
        public const int WTS_SESSION_LOCK = 0x7;

        /// <summary>
        /// 会话被解锁
        /// </summary>
        public const int WTS_SESSION_UNLOCK = 0x8;

        /// <summary>
        /// 会话状态发生变化
        /// </summary>
        public const int WTS_SESSION_REMOTE_CONTROL = 0x9;

        /// <summary>
        /// 是否需要对 进程间传递数据消息 进行加密处理。如果为True, 
        /// 那么将需要所有参与进程的.NET程序集的PublicKey一致.
        /// 
        /// 请根据用途，决定是否开启消息加密模式
        /// </summary>
        public const bool IS_ENCRYPT = true;
    }
}
