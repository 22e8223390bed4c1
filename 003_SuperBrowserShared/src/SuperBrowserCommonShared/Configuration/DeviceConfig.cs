using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.Configuration
{
    /// <summary>
    /// 登录时服务器给的设备相关配置：场景、CRM 地址、公司的 VoIP 配置
    /// </summary>
    public static class DeviceConfig
    {
        /// <summary>
        /// Private setters: these values change only through the methods below and stay null until
        /// one is called.
        /// </summary>
        public static string ScenePack { get; private set; }
        public static string AppSceneId { get; private set; }
        public static string AppCrmAddress { get; private set; }
        public static string AppCrmAddressCn { get; private set; }
        public static JObject CompanyVoipInfo { get; private set; }

        /// <summary>
        /// Both values are overwritten together; passing null clears that value.
        /// </summary>
        public static void LoginErpAPIInfo(string scenePack, string appSceneId)
        {
            ScenePack = scenePack;
            AppSceneId = appSceneId;
        }

        public static void LoginAppCrm(string address, string addressCn)
        {
            AppCrmAddress = address;
            AppCrmAddressCn = addressCn;
        }

        public static void UpdateCompanyVoipInfo(JObject voip)
        {
            CompanyVoipInfo = voip;
        }
    }
}
