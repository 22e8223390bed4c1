using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.Managers
{
    /// <summary>
    /// 被挤下线的信息：新登录的地点、设备与时间，给登录窗显示
    /// </summary>
    public class KickOutInfo
    {
        public string LoginIp { get; }
        public string DevicePcName { get; }
        public string LoginTime { get; }
        public string Message { get; }

        /// <summary>
        /// A null info leaves every field null. A missing key or a JSON null also reads as null.
        /// </summary>
        public KickOutInfo(JObject info)
        {
            LoginIp = (string)info?["login_ip"];
            DevicePcName = (string)info?["devicePcName"];
            LoginTime = (string)info?["login_time"];
            Message = (string)info?["msg"];
        }
    }
}
