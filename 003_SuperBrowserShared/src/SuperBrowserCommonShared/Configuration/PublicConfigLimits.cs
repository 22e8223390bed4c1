using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.Configuration
{
    /// <summary>
    /// 公司配置里的限制项（body.limits，无则为空）
    /// </summary>
    public static class PublicConfigLimits
    {
        public static JObject Limits { get; private set; } = new JObject();
        public static JObject CodeAuthLimits { get; private set; } = new JObject();

        public static void SetLimitConfig(JObject companyConfig)
        {
            // A missing body, a missing limits, or a limits value that is not an object all give
            // an empty object, never null.
            Limits = companyConfig?["body"]?["limits"] as JObject ?? new JObject();
        }

        public static void SetCodeAuthLimitConfig()
        {
            // Reads the current Limits, so call it after SetLimitConfig.
            CodeAuthLimits = Limits["codeAuth"] as JObject ?? new JObject();
        }
    }
}
