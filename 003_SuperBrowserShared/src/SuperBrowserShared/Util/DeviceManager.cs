using System.IO;
using SuperBrowserShared.Network;

namespace SuperBrowserShared.Util
{
    public static class DeviceManager
    {
        /// <summary>
        /// The channel host name from the channel manager's channel_list file in the config folder
        /// ("" when there is none).
        /// </summary>
        public static string GetSysQD()
        {
            string path = Path.Combine(Network.Global.CONFIGPATH, "channel_list");
            return File.Exists(path) ? File.ReadAllText(path).Trim() : "";
        }
    }
}
