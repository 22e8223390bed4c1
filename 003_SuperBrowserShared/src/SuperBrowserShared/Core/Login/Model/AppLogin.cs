namespace SuperBrowserShared.Core.Login.Model
{
    /// <summary>
    /// 登录过程的状态：推送连上后是否已完成登录
    /// </summary>
    public class AppLogin
    {
        private static readonly AppLogin instance = new AppLogin();

        /// <summary>
        /// Starts false and changes only through this setter.
        /// </summary>
        public bool IsLoginFinished { get; set; }

        public static AppLogin GetInstance()
        {
            return instance;
        }
    }
}
