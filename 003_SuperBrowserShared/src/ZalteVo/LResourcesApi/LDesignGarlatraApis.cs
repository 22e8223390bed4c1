using SuperBrowserShared.Network;

namespace ZalteVo.LResourcesApi
{
    public static class LDesignGarlatraApis
    {
        /// <summary>The store server's address, the one the management requests go to (QUAVITIX).</summary>
        public static string GetDomainName()
        {
            return QUAVITIXServerAPI.URL;
        }
    }
}
