namespace SuperBrowserShared.UI.popmsg
{
    /// <summary>
    /// 管控方式：Admin（管控）时推送断线后重连
    /// </summary>
    public class WindowsServerHost
    {
        public enum Status
        {
            None,
            Admin
        }

        private static readonly WindowsServerHost instance = new WindowsServerHost();

        /// <summary>
        /// The client starts managed (Admin); an operate in/out push sets it again.
        /// </summary>
        public Status ServerSwitch { get; set; } = Status.Admin;

        public static WindowsServerHost GetInstance()
        {
            return instance;
        }
    }
}
