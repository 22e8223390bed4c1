using System;
using SuperBrowserCommonShared.Helpers;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// The decorators' shared cipher (AES with ApiConstant's key and IV) and failure log.
    /// </summary>
    public static class api
    {
        public static object AESEncryptString(object data)
        {
            // SecurityHelper receives the IV before the key, both Base64-decoded from ApiConstant
            // on every call; a null data passes null on.
            return SecurityHelper.AESEncryptString(data?.ToString(), Convert.FromBase64String(ApiConstant.Specialiv), Convert.FromBase64String(ApiConstant.Specialkey));
        }

        public static object AESDecryptString(object data)
        {
            return SecurityHelper.AESDecryptString(data?.ToString(), Convert.FromBase64String(ApiConstant.Specialiv), Convert.FromBase64String(ApiConstant.Specialkey));
        }

        public static void OnRequestError(string url, bool timeout)
        {
            // The line reads "api: request failed (timeout): " followed by the url.
            Logs.v("api", "request failed" + (timeout ? " (timeout): " : ": ") + url);
        }
    }
}
