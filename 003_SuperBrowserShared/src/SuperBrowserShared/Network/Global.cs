using System.IO;
using SuperBrowserShared.Config;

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

        public static string RPA_LOG_URL => ServiceUrl(ServerApiConfig.SERVICE_RPALOG);

        /// <summary>
        /// A service's address in the running config ("" until the local config names the services).
        /// </summary>
        public static string ServiceUrl(string service)
        {
            return ServerApiConfig.GetApiPreUrlInfo() == null ? "" : ServerApiConfig.GetServerAPIUrl(service);
        }
    }
}
