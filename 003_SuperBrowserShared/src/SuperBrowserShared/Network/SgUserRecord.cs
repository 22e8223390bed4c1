using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// The signed-in user: device, own server host, user number and the login answer (userInfo).
    /// Sign-in is not part of this build, so these keep their empty values until a caller sets them.
    /// </summary>
    public class SgUserRecord
    {
        public static SgUserRecord I { get; } = new SgUserRecord();

        public string DeviceId = BaseConfig.UUId;

        public string UserServerUrl;

        public long userNameNo;

        public JObject userInfo = new JObject();
    }
}
