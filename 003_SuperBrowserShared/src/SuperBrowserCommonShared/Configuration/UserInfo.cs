using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.Configuration
{
    /// <summary>
    /// 登录用户的信息（登录回复整理而来）
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// Stored as int, not bool, so values other than 0 and 1 fit. The same holds for
        /// CheckEmailStatus and IsSecondVerified.
        /// </summary>
        public int IsBlacklistWhitelist { get; set; }
        public string AppToken { get; set; }
        public string SipKey { get; set; }
        public string ErpMode { get; set; }
        public bool IsBoss { get; set; }
        public bool IsEnableF12 { get; set; }
        public bool IsStaff { get; set; }
        public bool IsSyleZaCRM { get; set; }
        public bool IsDevops { get; set; }
        public string UserName { get; set; }
        public string UserId { get; set; }
        public string StaffNo { get; set; }
        public string CompanyId { get; set; }
        public string Enviroment { get; set; }
        public string CompanyName { get; set; }
        public string CompanyAccName { get; set; }
        public string CompanyAccNo { get; set; }
        public string LoginIp { get; set; }
        public int CheckEmailStatus { get; set; }
        public string CompanyAccBank { get; set; }
        public string CompanyAccBranch { get; set; }
        public string AppRegInfo { get; set; }
        /// <summary>
        /// Kept as text, not parsed into a DateTime.
        /// </summary>
        public string LoginTime { get; set; }
        public string DevicePcName { get; set; }
        public string Check50AppRef { get; set; }
        public string UserToken { get; set; }
        public string BrowserUserToken { get; set; }
        public string Mac { get; set; }
        public string DeviceSerial { get; set; }
        public string AccountClassName { get; set; }
        public string Mobile { get; set; }
        public string PushJobId { get; set; }
        public string TopAdv { get; set; }
        public string SkSecondsInfo { get; set; }
        public bool IsGroupAccount { get; set; }
        public bool IsScreen { get; set; }
        public int IsSecondVerified { get; set; }
        /// <summary>
        /// A double, so fractional day counts are kept.
        /// </summary>
        public double AutoDialday { get; set; }
        public string authorizeForLoginEncrypt { get; set; }
        /// <summary>
        /// Null unless set.
        /// </summary>
        public JObject UrlPaths { get; set; }
        public int NetPort { get; set; }
        public int NetPortFuck { get; set; }
    }
}
