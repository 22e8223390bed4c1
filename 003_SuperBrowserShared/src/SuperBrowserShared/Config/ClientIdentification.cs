using SuperBrowserCommonShared.Helpers;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// This client's id (the device id, BaseConfig.UUId) and its encrypted form (its MD5).
    /// </summary>
    public static class ClientIdentification
    {
        public static string GetId()
        {
            return BaseConfig.UUId;
        }

        public static string CreateEncryptedClientId()
        {
            return SecurityHelper.GetMD5(GetId());
        }
    }
}
