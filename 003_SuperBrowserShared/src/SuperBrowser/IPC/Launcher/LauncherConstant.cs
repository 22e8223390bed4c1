namespace SuperBrowser.IPC.Launcher
{
    /// <summary>
    /// 启动器/信道共用的常量
    /// </summary>
    public static class LauncherConstant
    {
        /// <summary>
        /// 消息附加头：发送方给这条消息的标记（tagex）
        /// </summary>
        public const string EXTRA_METHOD_EX = "EXTRA_METHOD_EX";
    }
}
