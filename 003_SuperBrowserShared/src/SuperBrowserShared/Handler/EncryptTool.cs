using SuperBrowserShared.Network;

namespace SuperBrowserShared.Handler
{
    public static class EncryptTool
    {
        /// <summary>
        /// The text AES-encrypted with the client's special key (AESCryptoUtil.SPECIAL_KEY), as base64.
        /// </summary>
        public static string EncryptStringWithKey(string text)
        {
            return AESCryptoUtil.EncryptS(text ?? "", AESCryptoUtil.SPECIAL_KEY);
        }
    }
}
