using System;
using System.Security.Cryptography;
using System.Text;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// AES-256-CBC keyed by a text key (its UTF-8 bytes, zero-filled or cut to 32; the IV is the
    /// key's first 16 bytes).
    /// </summary>
    public static class AESHelper
    {
        public static class AESUtility
        {
            public static byte[] AESEncrypt(string key, byte[] data, PaddingMode paddingMode)
            {
                // Null data throws. On decrypt with Zeros or None padding, the length must be a
                // whole number of 16-byte blocks.
                return Create(key, paddingMode).CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
            }

            public static byte[] AESDecrypt(string key, byte[] data, PaddingMode paddingMode)
            {
                return Create(key, paddingMode).CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
            }

            private static RijndaelManaged Create(string key, PaddingMode paddingMode)
            {
                byte[] keyBytes = new byte[32], iv = new byte[16];
                byte[] text = Encoding.UTF8.GetBytes(key);
                // e.g. a 20-byte key is followed by 12 zero bytes, and a 40-byte key keeps its
                // first 32.
                Array.Copy(text, keyBytes, Math.Min(32, text.Length));
                // The IV comes from the key, so encrypting and decrypting must use the same key
                // text to get the same IV.
                Array.Copy(keyBytes, iv, 16);
                return new RijndaelManaged { Mode = CipherMode.CBC, Padding = paddingMode, Key = keyBytes, IV = iv };
            }
        }

        public static class AESBoxUtility
        {
            /// <summary>
            /// Base64 text decrypted to UTF-8 text.
            /// </summary>
            public static string AESDecrypt(string key, string data)
            {
                // Zeros padding carries no length, so trailing '\0' characters are trimmed after
                // decoding. Text that itself ends in '\0' loses those characters too.
                return Encoding.UTF8.GetString(AESUtility.AESDecrypt(key, Convert.FromBase64String(data), PaddingMode.Zeros)).TrimEnd('\0');
            }
        }
    }
}
