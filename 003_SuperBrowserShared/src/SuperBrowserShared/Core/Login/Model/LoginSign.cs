namespace SuperBrowserShared.Core.Login.Model
{
    /// <summary>
    /// 推送连接的签到内容
    /// </summary>
    public class LoginSign
    {
        /// <summary>
        /// Public fields, so Json.NET writes them under these exact lower-case names.
        /// </summary>
        public string companyId;
        public string token;
        public string userId;
    }
}
