using System;
using System.Security.Cryptography;
using System.Text;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// AES-128-CBC with a 16-character text key (the key is also the IV), Base64 text out. SecKey
    /// makes a fresh session key and encrypts with it.
    /// </summary>
    public static class AESCryptoUtil
    {
        /// <summary>
        /// Key that wraps a session-encrypted token (a placeholder value).
        /// </summary>
        public const string SPECIAL_KEY = "sb-special-key16";

        public static PaddingMode NowMode = PaddingMode.Zeros;

        public static string EncryptS(string data, string key)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            return Convert.ToBase64String(Create(key).CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
        }

        public static string DecryptS(string data, string key)
        {
            byte[] bytes = Convert.FromBase64String(data);
            return Encoding.UTF8.GetString(Create(key).CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length)).TrimEnd('\0');
        }

        private static RijndaelManaged Create(string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            return new RijndaelManaged { Mode = CipherMode.CBC, Padding = NowMode, Key = keyBytes, IV = keyBytes };
        }

        public class SecKey
        {
            private readonly string key = Guid.NewGuid().ToString("N").Substring(0, 16);

            public string set(string data)
            {
                return EncryptS(data, key);
            }

            public string get()
            {
                return key;
            }
        }
    }
}
