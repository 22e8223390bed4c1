using System.IO;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Folders and fall-back addresses of the vendor clients.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// Folder of the client's config files (data\manual\devServer.xml sits under it).
        /// </summary>
        public static string CONFIGPATH = Path.Combine(BaseConfig.AppPath, "Config");

        public static string RPA_LOG_URL => "";
    }
}
