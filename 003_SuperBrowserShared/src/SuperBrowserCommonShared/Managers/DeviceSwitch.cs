using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.Managers
{
    public static class DeviceSwitch
    {
        /// <summary>
        /// The session ended: the device-switch notice the server's reply names is withdrawn (logged here).
        /// </summary>
        public static void DismissNotify(JObject body)
        {
            WinSuperBrowserShared.Util.LogUtils.v(nameof(DeviceSwitch), "dismiss: " + body?.ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
