using SuperBrowserShared.Network;

namespace SuperBrowserShared.Common
{
    /// <summary>
    /// Encrypts a key of the client's local data (AES with the client's special key) into text that
    /// can name a file: the same key always gives the same text.
    /// </summary>
    public class LocalDataEncrypt
    {
        public string Encrypt(string text)
        {
            return AESCryptoUtil.EncryptS(text ?? "", AESCryptoUtil.SPECIAL_KEY).Replace('/', '_');
        }
    }
}
