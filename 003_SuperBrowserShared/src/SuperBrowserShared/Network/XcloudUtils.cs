using SuperBrowserCommonShared.Helpers;

namespace SuperBrowserShared.Network
{
    public static class XcloudUtils
    {
        /// <summary>
        /// Same digest as SecurityHelper.GetMD5, under the name callers here use.
        /// </summary>
        public static string md5(string text)
        {
            return SecurityHelper.GetMD5(text);
        }
    }
}
