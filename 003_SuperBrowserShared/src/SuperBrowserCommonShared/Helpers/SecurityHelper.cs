/*
 * Provides text hashing and keyed hashing with Base64 output, a character-swapping Base64
 * encoding, lowercase-hex MD5, and several AES/Rijndael encrypt and decrypt variants over strings
 * and byte arrays. The hash wrappers all funnel into HashEncrypt or VerifyHashValue. AESEncrypt,
 * AESDecrypt and the OpenSSL methods share EncryptStringToBytesAes and DecryptStringFromBytesAes,
 * and the OpenSSL pair first derives its key and IV with DeriveKeyAndIV. The string and ECB
 * variants reuse transforms from static dictionaries, each paired with a last-use timestamp
 * dictionary. Init must run before those variants, because it creates the dictionaries and
 * schedules removeTimeOut to prune them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip.Compression;
using Newtonsoft.Json;

namespace SuperBrowserCommonShared.Helpers
{
    public static class SecurityHelper
    {
        private static readonly byte[] IvBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// Each ICryptoTransform dictionary here is paired with the long dictionary that follows
        /// it. One maps a cache key to a ready transform; the other maps the same key to the
        /// DateTime.Now.ToFileTimeUtc() value of its last use. Every insert and removal in this
        /// class touches both, which lets removeTimeOut index tdic[key] directly. All of them stay
        /// null until Init runs, so the caching methods throw NullReferenceException before that.
        /// </summary>
        private static Dictionary<string, ICryptoTransform> AESEncryptDic = null;
        private static Dictionary<string, long> AESEncryptTDic = null;
        private static Dictionary<string, ICryptoTransform> AESEncryptZlibDic = null;
        private static Dictionary<string, long> AESEncryptZlibTDic = null;
        private static Dictionary<string, ICryptoTransform> AESDecryptZlibDic = null;
        private static Dictionary<string, long> AESDecryptZlibTDic = null;
        private static Dictionary<string, ICryptoTransform> AESDecryptDic = null;
        private static Dictionary<string, long> AESDecryptTDic = null;
        private static Dictionary<string, ICryptoTransform> AESECBEncryptDic = null;
        private static Dictionary<string, long> AESECBEncryptTDic = null;
        private static Dictionary<string, ICryptoTransform> AESECBDecryptDic = null;
        private static Dictionary<string, long> AESECBDecryptTDic = null;
        private static Dictionary<string, ICryptoTransform> AESECBEncryptByteDic = null;
        private static Dictionary<string, long> AESECBEncryptByteTDic = null;
        private static Dictionary<string, ICryptoTransform> AESECBDecryptByteDic = null;
        private static Dictionary<string, long> AESECBDecryptByteTDic = null;

        /// <summary>
        /// Shared by every hash and HMAC wrapper. It encodes the input with the caller's encoding,
        /// hashes the bytes, and returns Base64. For example, MD5 gives 16 bytes, which becomes a
        /// 24-character string ending in "==".
        /// </summary>
        private static string HashEncrypt(HashAlgorithm hashAlgorithm, string input, Encoding encoding)
        {
            byte[] hashedBytes = null, inputBytes = null;

            // Convert the input string to a byte array and compute the hash.  
            inputBytes = encoding.GetBytes(input);
            hashedBytes = hashAlgorithm.ComputeHash(inputBytes);
            // Return the Base64 string.  
            string hash = Convert.ToBase64String(hashedBytes);
            return hash;
        }

        /// <summary>
        /// Recomputes the hash and compares it byte by byte with the Base64-decoded expected value;
        /// arrays of different length compare unequal. A hashedText that is not valid Base64 makes
        /// Convert.FromBase64String throw FormatException instead of returning false.
        /// </summary>
        private static bool VerifyHashValue(HashAlgorithm hashAlgorithm, string unhashedText, string hashedText, Encoding encoding)
        {
            // Hash the text and place into a byte array.  
            byte[] unhashedBytes = encoding.GetBytes(unhashedText);
            byte[] hashedBytes = hashAlgorithm.ComputeHash(unhashedBytes);
            byte[] base64Bytes = Convert.FromBase64String(hashedText);
            // Test the byte arrays to verify they are the same value.  
            return StructuralComparisons.StructuralEqualityComparer.Equals(hashedBytes, base64Bytes);
        }

        #region Hash
        public static string MD5Encrypt(string input, Encoding encoding)  // input 原文 用这个方法来加密
        {
            // A new provider is built on every call, so the wrappers share no hashing state
            // between calls and can be called independently.
            MD5CryptoServiceProvider hashAlgorithm = new MD5CryptoServiceProvider();
            return HashEncrypt(hashAlgorithm, input, encoding);
        }
        public static bool VerifyMD5Value(string input, string hashedText, Encoding encoding) // input 原文, hashedText 为 MD5Encrypt 的结果
        {
            // Verification only matches when the same encoding is passed as was used by
            // MD5Encrypt, because the text is re-encoded before hashing.
            MD5CryptoServiceProvider hashAlgorithm = new MD5CryptoServiceProvider();
            return VerifyHashValue(hashAlgorithm, input, hashedText, encoding);
        }

        public static string SHA1Encrypt(string input, Encoding encoding)  // input 原文 用这个方法来加密
        {
            SHA1CryptoServiceProvider hashAlgorithm = new SHA1CryptoServiceProvider();
            return HashEncrypt(hashAlgorithm, input, encoding);
        }
        public static bool VerifySHA1Value(string input, string hashedText, Encoding encoding) // input 原文, hashedText 为 SHA1Encrypt 的结果
        {
            SHA1CryptoServiceProvider hashAlgorithm = new SHA1CryptoServiceProvider();
            return VerifyHashValue(hashAlgorithm, input, hashedText, encoding);
        }

        public static string SHA256Encrypt(string input, Encoding encoding)  // input 原文 用这个方法来加密
        {
            SHA256CryptoServiceProvider hashAlgorithm = new SHA256CryptoServiceProvider();
            // SHA-256 yields 32 bytes, so the result is always a 44-character Base64 string.
            return HashEncrypt(hashAlgorithm, input, encoding);
        }
        public static bool VerifySHA256Value(string input, string hashedText, Encoding encoding) // input 原文, hashedText 为 SHA256Encrypt 的结果
        {
            SHA256CryptoServiceProvider hashAlgorithm = new SHA256CryptoServiceProvider();
            return VerifyHashValue(hashAlgorithm, input, hashedText, encoding);
        }

        public static string SHA384Encrypt(string input, Encoding encoding)  // input 原文 用这个方法来加密
        {
            SHA384CryptoServiceProvider hashAlgorithm = new SHA384CryptoServiceProvider();
            return HashEncrypt(hashAlgorithm, input, encoding);
        }
        public static bool VerifySHA384Value(string input, string hashedText, Encoding encoding) // input 原文, hashedText 为 SHA384Encrypt 的结果
        {
            SHA384CryptoServiceProvider hashAlgorithm = new SHA384CryptoServiceProvider();
            return VerifyHashValue(hashAlgorithm, input, hashedText, encoding);
        }

        public static string SHA512Encrypt(string input, Encoding encoding)  // input 原文 用这个方法来加密
        {
            SHA512CryptoServiceProvider hashAlgorithm = new SHA512CryptoServiceProvider();
            return HashEncrypt(hashAlgorithm, input, encoding);
        }
        public static bool VerifySHA512Value(string input, string hashedText, Encoding encoding) // input 原文, hashedText 为 SHA512Encrypt 的结果
        {
            SHA512CryptoServiceProvider hashAlgorithm = new SHA512CryptoServiceProvider();
            return VerifyHashValue(hashAlgorithm, input, hashedText, encoding);
        }

        // HMAC 给数据确认用的  消息验证码
        public static string HMACSMD5Encrypt(string input, string key, Encoding encoding)
        {
            // The key is turned into bytes with the same encoding as the input, so a caller cannot
            // use different encodings for key and message.
            HMACMD5 hashAlgorithm = new HMACMD5(encoding.GetBytes(key));
            return HashEncrypt(hashAlgorithm, input, encoding);
        }

        public static string HMACSHA1Encrypt(string input, string key, Encoding encoding)
        {
            HMACSHA1 hashAlgorithm = new HMACSHA1(encoding.GetBytes(key));
            return HashEncrypt(hashAlgorithm, input, encoding);
        }

        public static string HMACSHA256Encrypt(string input, string key, Encoding encoding)
        {
            // The MAC is 32 bytes, which encodes to 44 Base64 characters regardless of input
            // length.
            HMACSHA256 hashAlgorithm = new HMACSHA256(encoding.GetBytes(key));
            return HashEncrypt(hashAlgorithm, input, encoding);
        }

        public static string HMACSHA384Encrypt(string input, string key, Encoding encoding)
        {
            HMACSHA384 hashAlgorithm = new HMACSHA384(encoding.GetBytes(key));
            return HashEncrypt(hashAlgorithm, input, encoding);
        }

        public static string HMACSHA512Encrypt(string input, string key, Encoding encoding)
        {
            HMACSHA512 hashAlgorithm = new HMACSHA512(encoding.GetBytes(key));
            return HashEncrypt(hashAlgorithm, input, encoding);
        }

        #endregion

        #region base64

        /// <summary>
        /// base64编码的扩大字符串
        /// </summary>
        /// <param name="source">要编码的字符串</param>
        /// <returns>经过编码的字符串</returns>
        public static string Base64Encode(string source)
        {
            // Defaults to UTF-8 for the bytes that are Base64-encoded.
            return Base64Encode(source, Encoding.UTF8);
        }
        /// <summary>
        /// base64的编码字符串
        /// </summary>
        /// <param name="source">要编码的字符串</param>
        /// <param name="encodeType">条编码方案</param>
        /// <returns>经过编码的字符串</returns>
        public static string Base64Encode(string source, Encoding encodeType)
        {
            char[] tempChars = source.ToCharArray();
            // Odd-length text gets "0" inserted before its last character so Base64Move can swap
            // complete pairs; for example, "abc" becomes "ab0c".
            if (tempChars.Length % 2 == 1)
                source = source.Insert(source.Length - 1, "0");

            // With swapsize 2, every adjacent pair is exchanged. Continuing the example, "ab0c"
            // becomes "bac0" before Base64 encoding.
            source = Base64Move(source, 2);
            string encode = Convert.ToBase64String(encodeType.GetBytes(source));
            return encode;
        }

        /// <summary>
        /// 用于base流进行解码
        /// </summary>
        /// <param name="result">要解码的字符串</param>
        /// <returns>解码的后字符串</returns>
        public static string Base64Decode(string result)
        {
            return Base64Decode(result, Encoding.UTF8);
        }

        /// <param name="encodeType">条编码方案</param>
        public static string Base64Decode(string result, Encoding encodeType)
        {
            // Decodes the Base64 text with the given encoding, then applies Base64Move with step
            // 6. That swaps only the pairs starting at character 0, 6, 12 and so on; for example,
            // "abcdefgh" becomes "bacdefhg".
            var decode = encodeType.GetString(Convert.FromBase64String(result));
            decode = Base64Move(decode, 6);
            return decode;
        }

        /// <summary>
        /// Swaps UTF-8 bytes pairwise at positions index*step and (index+1)*step, for index = 0,
        /// swapsize, 2*swapsize, and so on. It then decodes the bytes back to a string.
        /// </summary>
        public static string Base64Move(string data, int swapsize)
        {
            // The guard avoids a division by zero when step is computed from the character count
            // below.
            if (data.Length == 0)
                return data;
            char[] dataC = data.ToCharArray();
            byte[] dataB = Encoding.UTF8.GetBytes(data);
            // For pure ASCII, step is 1, so whole characters swap. For text made only of 3-byte
            // UTF-8 characters, step is 3 and only the first byte of each character is exchanged.
            // The division is integer, so the result is truncated.
            int length = dataC.Length, step = dataB.Length / length;
            // Stopping at length - 1 keeps index + 1 inside the character count; with an odd
            // length, the last character is never moved.
            for (int index = 0; index < length - 1; index += swapsize)
            {
                byte temp = dataB[step * index];
                dataB[index * step] = dataB[(index + 1) * step];
                dataB[(index + 1) * step] = temp;
            }
            // The swapped bytes are decoded as UTF-8, whatever encoding the caller used for
            // Base64.
            return Encoding.UTF8.GetString(dataB);
        }

        #endregion

        #region MD5　加密
        /// <summary>
        /// 原始加密
        /// </summary>
        /// <param name="myString"></param>
        /// <returns></returns>
        public static byte[] GetMD5Bytes(string myString, Encoding encoding = null)
        {
            // A null encoding falls back to UTF-8, so GetMD5("x") and GetMD5("x", Encoding.UTF8)
            // give the same bytes.
            return GetMD5(encoding == null ? Encoding.UTF8.GetBytes(myString) : encoding.GetBytes(myString));
        }

        /// <summary>
        /// 加密返回字符
        /// </summary>
        /// <param name="myString"></param>
        /// <returns></returns>
        public static string GetMD5(string myString, Encoding encoding = null)
        {
            // The 16 MD5 bytes become 32 lowercase hex characters through ToString.
            return ToString(GetMD5Bytes(myString, encoding));
        }

        public static byte[] GetMD5(byte[] fromData)
        {
            return new MD5CryptoServiceProvider().ComputeHash(fromData);
        }
        #endregion

        /// <summary>
        /// byte数组转hex字符串
        /// </summary>
        /// <param name="targetData">byte数组</param>
        /// <returns>hex字符串</returns>
        public static string ToString(byte[] targetData)
        {
            // Builds the hex text two characters per byte, high nibble first, using the lookup
            // string as a digit table.
            string myResult = string.Empty;
            const string hd = "0123456789abcdef";
            for (int i = 0; i < targetData.Length; i++)
            {
                // For 0xAB (171), 171 / 16 = 10 picks 'a' and 171 % 16 = 11 picks 'b', giving
                // "ab". An empty array returns an empty string.
                myResult += hd[targetData[i] / 0x10];
                myResult += hd[targetData[i] % 0x10];
            }
            return myResult;
        }

        #region AES加密解密
        public static string AESEncrypt(string srcStr, string keyStr, string ivStr, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            // Key and IV are the raw UTF-8 bytes of the strings. The key must therefore encode to
            // 16, 24 or 32 bytes and the IV to 16, or the Key/IV setters in
            // EncryptStringToBytesAes throw CryptographicException.
            var keyBytes = Encoding.UTF8.GetBytes(keyStr);//密钥
            var ivBytes = Encoding.UTF8.GetBytes(ivStr);//iv向量
            // Encryption happens in EncryptStringToBytesAes using CBC and the library's default
            // padding; the ciphertext is returned as Base64.
            var cipherText = EncryptStringToBytesAes(srcStr, keyBytes, ivBytes);
            return Convert.ToBase64String(cipherText);
        }

        /// <summary>
        /// AES解密
        /// </summary>
        /// <param name="srcStr"></param>
        /// <param name="keyStr"></param>
        /// <param name="ivStr"></param>
        /// <returns></returns>
        public static string AESDecrypt(string srcStr, string keyStr, string ivStr, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            // Reverses AESEncrypt: the input must be the Base64 text it produced, and the same key
            // and IV strings must be supplied.
            var cipherBytes = Convert.FromBase64String(srcStr);
            var keyBytes = Encoding.UTF8.GetBytes(keyStr);//密钥
            var ivBytes = Encoding.UTF8.GetBytes(ivStr);//iv向量
            var plainText = DecryptStringFromBytesAes(cipherBytes, keyBytes, ivBytes);
            return plainText;
        }

        /// <summary>
        /// First pass: drops every cached entry whose key contains none of the listed substrings,
        /// regardless of age. Second pass: the exact keys "{AppId}_master" and "{AppId}_duanluo"
        /// are dropped only when their last-use value is older than timeout. A key such as
        /// "{AppId}_master" contains AppId, so it survives the first pass and then faces the age
        /// check.
        /// </summary>
        private static void removeTimeOut(Dictionary<string, ICryptoTransform> dic, Dictionary<string, long> tdic, long timeout)
        {
            string[] ctls = { CachData.AppId, $"{CachData.AppId}_duanluo_file", "gui.node", "gui.master", 
                "tongbu.master", $"{CachData.AppId}_duanluo_result" };
            // Keys are copied to a list first, because removing entries from a Dictionary while
            // enumerating its Keys throws InvalidOperationException.
            List<string> klist = new List<string>(dic.Keys);
            foreach (var k in klist)
            {
                // The match is by substring, so any key containing "gui.node" anywhere is kept,
                // including the "_{startKey}_{startIv}" keys built by AESEncryptString when their
                // key text contains one of these markers.
                var canR = ctls.Any(p => k.Contains(p));
                if (!canR)
                {
                    dic.Remove(k);
                    tdic.Remove(k);
                }
            }
            // Age is the difference between two ToFileTimeUtc values, compared directly with the
            // timeout argument.
            var key = $"{CachData.AppId}_master";
            if (dic.ContainsKey(key))
            {
                var date = DateTime.Now.ToFileTimeUtc();
                if (date - tdic[key] > timeout)
                {
                    dic.Remove(key);
                    tdic.Remove(key);
                }
            }
            key = $"{CachData.AppId}_duanluo";
            if (dic.ContainsKey(key))
            {
                var date = DateTime.Now.ToFileTimeUtc();
                if (date - tdic[key] > timeout)
                {
                    dic.Remove(key);
                    tdic.Remove(key);
                }
            }
        }
        /// <summary>
        /// 创建aes加密全局数据
        /// </summary>
        public static void Init()
        {
            #region AES 加密
            // Each dictionary is created only if still null, so repeated calls keep existing
            // caches. The scheduling call at the end runs on every call, however, so each Init
            // call schedules another pruning callback.
            if (AESEncryptDic == null)
            {
                AESEncryptDic = new Dictionary<string, ICryptoTransform>();
            }
            if (AESEncryptTDic == null)
            {
                AESEncryptTDic = new Dictionary<string, long>();
            }
            if (AESEncryptZlibDic == null)
            {
                AESEncryptZlibDic = new Dictionary<string, ICryptoTransform>();
            }
            if (AESEncryptZlibTDic == null)
            {
                AESEncryptZlibTDic = new Dictionary<string, long>();
            }
            #endregion

            #region AES 解密
            if (AESDecryptZlibDic == null)
            {
                AESDecryptZlibDic = new Dictionary<string, ICryptoTransform>();
            }
            if (AESDecryptZlibTDic == null)
            {
                AESDecryptZlibTDic = new Dictionary<string, long>();
            }
            if (AESDecryptDic == null)
            {
                AESDecryptDic = new Dictionary<string, ICryptoTransform>();
            }
            if (AESDecryptTDic == null)
            {
                AESDecryptTDic = new Dictionary<string, long>();
            }
            #endregion

            #region AES ECB 加密
            if (AESECBEncryptDic == null)
            {
                AESECBEncryptDic = new Dictionary<string, ICryptoTransform>();
            }
            if (AESECBEncryptTDic == null)
            {
                AESECBEncryptTDic = new Dictionary<string, long>();
            }
            if (AESECBEncryptByteDic == null)
            {
                AESECBEncryptByteDic = new Dictionary<string, ICryptoTransform>();
            }
            if (AESECBEncryptByteTDic == null)
            {
                AESECBEncryptByteTDic = new Dictionary<string, long>();
            }
            #endregion

            #region AES ECB 解密
            if (AESECBDecryptByteDic == null)
            {
                AESECBDecryptByteDic = new Dictionary<string, ICryptoTransform>();
            }
            if (AESECBDecryptByteTDic == null)
            {
                AESECBDecryptByteTDic = new Dictionary<string, long>();
            }
            if (AESECBDecryptDic == null)
            {
                AESECBDecryptDic = new Dictionary<string, ICryptoTransform>();
            }
            if (AESECBDecryptTDic == null)
            {
                AESECBDecryptTDic = new Dictionary<string, long>();
            }
            #endregion

            // Registers the pruning callback with a 10-second argument. All eight cache pairs are
            // passed through removeTimeOut with the same timeout value.
            TasksTask.ScheduleAsync(10 * TimeUnits.MillisecondsPerSecond,
                () =>
                {
                    // Locks the same shared object as AESEncryptString, so pruning and that
                    // method's use of a cached encryptor cannot overlap.
                    lock (typeof(Dictionary<string, ICryptoTransform>))
                    {
                        removeTimeOut(AESEncryptDic, AESEncryptTDic, TimeUnits.MillisecondsPerSecond * 60 * 120);
                        removeTimeOut(AESEncryptZlibDic, AESEncryptZlibTDic, TimeUnits.MillisecondsPerSecond * 60 * 120);
                        removeTimeOut(AESDecryptZlibDic, AESDecryptZlibTDic, TimeUnits.MillisecondsPerSecond * 60 * 120);
                        removeTimeOut(AESDecryptDic, AESDecryptTDic, TimeUnits.MillisecondsPerSecond * 60 * 120);
                        removeTimeOut(AESECBEncryptDic, AESECBEncryptTDic, TimeUnits.MillisecondsPerSecond * 60 * 120);
                        removeTimeOut(AESECBDecryptDic, AESECBDecryptTDic, TimeUnits.MillisecondsPerSecond * 60 * 120);
                        removeTimeOut(AESECBEncryptByteDic, AESECBEncryptByteTDic, TimeUnits.MillisecondsPerSecond * 60 * 120);
                        removeTimeOut(AESECBDecryptByteDic, AESECBDecryptByteTDic, TimeUnits.MillisecondsPerSecond * 60 * 120);
                    }
                }, null, true);
        }

        // startKey和startIv，为数据起始位置
        public static string AESEncryptString(string data, string encryptKey, int startKey = 0, int startIv = 0, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            // Cache key combines the key text and both offsets; for example, key "K…" with
            // startKey 0 and startIv 8 gives "K…_0_8". Different offsets on the same key get
            // separate transforms.
            var key = $"{encryptKey}_{startKey}_{startIv}";
            lock (typeof(Dictionary<string, ICryptoTransform>))
            {
            if (!AESEncryptDic.ContainsKey(key))
            {
                // Rijndael with a 256-bit block, so its output is not interchangeable with
                // standard AES, which fixes the block at 128 bits. Key and IV are 32-character
                // slices of encryptKey starting at startKey and startIv, so encryptKey needs at
                // least offset + 32 characters, or Substring throws. Each slice must also encode
                // to exactly 32 UTF-8 bytes, which holds for ASCII text.
                var rijndaelManaged = new RijndaelManaged
                {
                    Padding = paddingMode,
                    Mode = CipherMode.CBC,
                    KeySize = 256,
                    BlockSize = 256,
                    Key = Encoding.UTF8.GetBytes(encryptKey.Substring(startKey, 32)),
                    IV = Encoding.UTF8.GetBytes(encryptKey.Substring(startIv, 32))
                };
                var encryptor = rijndaelManaged.CreateEncryptor(rijndaelManaged.Key, rijndaelManaged.IV);
                AESEncryptDic[key] = encryptor;
                AESEncryptTDic[key] = DateTime.Now.ToFileTimeUtc();
            }
            else
            {
                AESEncryptTDic[key] = DateTime.Now.ToFileTimeUtc();
            }
            using (MemoryStream mse = new MemoryStream())
            {
                using (CryptoStream encryptStream = new CryptoStream(mse, AESEncryptDic[key], CryptoStreamMode.Write))
                {
                    var bytes = Encoding.UTF8.GetBytes(data);
                    encryptStream.Write(bytes, 0, bytes.Length);
                    // FlushFinalBlock pads and writes the last 32-byte block before the buffer is
                    // read. With zero padding, 5 bytes of input give 32 bytes of ciphertext, or 44
                    // Base64 characters.
                    encryptStream.FlushFinalBlock();
                    return Convert.ToBase64String(mse.ToArray());
                }
            }
            }
        }


        public static string AESEncryptZlibString(string data, string encryptKey, int startKey = 0, int startIv = 0, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            // Compresses first and then encrypts the compressed string through the cached path;
            // AESDecryptZlibString undoes the two steps in reverse order.
            var dData = ZlibHelper.compress(data);
            return AESEncryptString(dData, encryptKey, startKey, startIv, paddingMode);
        }

        public static string AESDecryptZlibString(string data, string encryptKey, int startKey = 0, int startIv = 0)
        {
            // Decryption must come before decompression, because the encrypted text is the
            // compressed form.
            string deData = AESDecryptString(data, encryptKey, startKey, startIv);
            return ZlibHelper.decompress(deData);
        }

        public static string AESDecryptString(string data, string encryptKey, int startKey = 0, int startIv = 0)
        {
            // Uses the same cache-key format and key/IV slicing as the encrypting overload, so
            // identical arguments select matching key material. The decryptor always uses zero
            // padding.
            var key = $"{encryptKey}_{startKey}_{startIv}";
            if (!AESDecryptDic.ContainsKey(key))
            {
                var rijndaelManaged = new RijndaelManaged
                {
                    Padding = PaddingMode.Zeros,
                    Mode = CipherMode.CBC,
                    KeySize = 256,
                    BlockSize = 256,
                    Key = Encoding.UTF8.GetBytes(encryptKey.Substring(startKey, 32)),
                    IV = Encoding.UTF8.GetBytes(encryptKey.Substring(startIv, 32))
                };
                var decryptor = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV);
                AESDecryptDic[key] = decryptor;
                AESDecryptTDic[key] = DateTime.Now.ToFileTimeUtc();
            }
            else
            {
                AESDecryptTDic[key] = DateTime.Now.ToFileTimeUtc();
            }
            using (MemoryStream mse = new MemoryStream())
            {
                using (CryptoStream encryptStream = new CryptoStream(mse, AESDecryptDic[key], CryptoStreamMode.Write))
                {
                    var bytes = Convert.FromBase64String(data);
                    encryptStream.Write(bytes, 0, bytes.Length);
                    encryptStream.FlushFinalBlock();
                    // The position is rewound after writing so the StreamReader reads the
                    // decrypted bytes from the start.
                    mse.Position = 0;
                    using (StreamReader reader = new StreamReader(mse))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        public static string AESEncryptString(string data, byte[] iv, byte[] key, PaddingMode paddingMode = PaddingMode.PKCS7)
        {
            //需要进行加密的字符串或数据转换为字节数组  
            //字节数组原素完成定长数据配置 需要分组加密
            var mDataBytes = Encoding.UTF8.GetBytes(data);
            // Rounds the buffer up to a multiple of 16 and leaves zero bytes in the tail. For
            // example, 20 bytes become (20 + 15) / 16 * 16 = 32. With the default PKCS7,
            // TransformFinalBlock then adds a full padding block, giving 48 bytes of ciphertext.
            var mm = new byte[(mDataBytes.Length + 15) / 16 * 16];
            Array.Copy(mDataBytes, mm, mDataBytes.Length);

            // Standard AES parameters with a 128-bit block. The IV must be 16 bytes, and the key
            // setter accepts 16, 24 or 32 bytes. A fresh, uncached transform is created on each
            // call.
            var rijndaelManaged = new RijndaelManaged
            {
                Padding = paddingMode,
                Mode = CipherMode.CBC,
                KeySize = 128,
                BlockSize = 128,
                Key = key,
                IV = iv
            };
            //分组加密（CBC，各组相连）结果 转换成字符串
            return Convert.ToBase64String(rijndaelManaged.CreateEncryptor().TransformFinalBlock(mm, 0, mm.Length));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data">密文</param>
        /// <param name="iv"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string AESDecryptString(string data, byte[] iv, byte[] key)
        {
            // Note the argument order: this method takes (iv, key) but the helper takes (key, iv).
            // The helper removes PKCS7 padding, and TrimEnd then strips the zero bytes added by
            // the encrypting overload's rounding. Any genuine trailing '\0' in the plaintext is
            // removed too.
            return DecryptStringFromBytesAes(Convert.FromBase64String(data), key, iv).TrimEnd('\0');
        }

        /// <summary>
        /// 须设置RijndaelManaged的Mode为 CipherMode.ECB
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string AESECBEncryptString(string data, string key)
        {
            // Base64 wrapper around AESECBEncryptBytes; AESECBDecryptString expects exactly this
            // form.
            var outStr = AESECBEncryptBytes(data, key);
            var base64Str = Convert.ToBase64String(outStr);
            return base64Str;
        }

        /// <summary>
        /// 须设置RijndaelManaged的Mode为 CipherMode.ECB
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string AESECBDecryptString(string data, string key)
        {
            // Input must be Base64 of a ciphertext whose length is a multiple of 16 bytes, because
            // the decryptor uses no padding.
            var dataBytes = Convert.FromBase64String(data);
            var outStr = AESECBDecryptBytes(dataBytes, key);
            return outStr;
        }

        /// <summary>
        /// AES ECB 无偏移量 加密算法 UTF8
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static byte[] AESECBEncryptBytes(string data, string key)
        {
            //用MD5算出密钥的哈希值
            var keyHash = SecurityHelper.MD5Encrypt(key, Encoding.UTF8);
            // The key is the 24-character Base64 MD5 of the key text. Its UTF-8 bytes give a
            // 24-byte key, so the Key setter switches KeySize from 256 to 192. ECB ignores the IV.
            var rijndaelManaged = new RijndaelManaged
            {
                KeySize = 256,
                BlockSize = 128,
                Key = Encoding.UTF8.GetBytes(keyHash),
                Padding = PaddingMode.Zeros,
                Mode = CipherMode.ECB
            };
            // The cache key includes both the original key and its hash. A RijndaelManaged is
            // still built on every call, but on a cache hit only the stored encryptor is used.
            var xformKey = $"{key}_{keyHash}";
            if (!AESECBEncryptByteDic.ContainsKey(xformKey))
            {
                var encryptor = rijndaelManaged.CreateEncryptor(rijndaelManaged.Key, rijndaelManaged.IV);
                AESECBEncryptByteDic[xformKey] = encryptor;
                AESECBEncryptByteTDic[xformKey] = DateTime.Now.ToFileTimeUtc();
            }
            else
            {
                AESECBEncryptByteTDic[xformKey] = DateTime.Now.ToFileTimeUtc();
            }
            using (var mse = new MemoryStream())
            using (var encryptStream = new CryptoStream(mse, AESECBEncryptByteDic[xformKey], CryptoStreamMode.Write))
            {
                var bytes = Encoding.UTF8.GetBytes(data);
                encryptStream.Write(bytes, 0, bytes.Length);
                encryptStream.FlushFinalBlock();
                mse.Position = 0;

                using (var reader = new StreamReader(mse))
                {
                    // Rounds the plaintext length up to the 16-byte block, matching what zero
                    // padding produces. For example, 20 bytes give (20 / 16 + 1) * 16 = 32, and 32
                    // bytes stay 32. Empty input gives an empty array.
                    var cblen = bytes.Length % (128 / 8) == 0 ? bytes.Length : ((bytes.Length / (128 / 8)) + 1) * (128 / 8);
                    var buffer = new byte[cblen];
                    reader.BaseStream.Read(buffer, 0, cblen);
                    return buffer;
                }
            }
        }

        /// <summary>
        /// /AES ECB 无偏移量 解密 算法 UTF8
        /// </summary>
        /// <param name="encryptedData"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string AESECBDecryptBytes(byte[] encryptedData, string key)
        {
            //用MD5算出密钥的哈希值
            var keyHash = SecurityHelper.MD5Encrypt(key, Encoding.UTF8);
            // Key derivation matches AESECBEncryptBytes, so the same key text yields the same
            // 24-byte key. PaddingMode.None means the zero bytes added during encryption come back
            // as trailing '\0' characters in the string.
            var rijndaelManaged = new RijndaelManaged
            {
                KeySize = 256,
                BlockSize = 128,
                Key = Encoding.UTF8.GetBytes(keyHash),
                Padding = System.Security.Cryptography.PaddingMode.None,
                Mode = CipherMode.ECB
            };
            
            var xformKey = $"{key}_{keyHash}";
            if (!AESECBDecryptByteDic.ContainsKey(xformKey))
            {
                var decryptor = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV);
                AESECBDecryptByteDic[xformKey] = decryptor;
                AESECBDecryptByteTDic[xformKey] = DateTime.Now.ToFileTimeUtc();
            }
            else
            {
                AESECBDecryptByteTDic[xformKey] = DateTime.Now.ToFileTimeUtc();
            }
            using (var mse = new MemoryStream())
            using (var encryptStream = new CryptoStream(mse, AESECBDecryptByteDic[xformKey], CryptoStreamMode.Write))
            {
                encryptStream.Write(encryptedData, 0, encryptedData.Length);
                // With no padding, FlushFinalBlock throws CryptographicException if the ciphertext
                // length is not a multiple of 16.
                encryptStream.FlushFinalBlock();
                mse.Position = 0;
                using (var reader = new StreamReader(mse))
                {
                    return reader.ReadToEnd();
                }
            }
        }
        #endregion

        /// <summary>
        /// OpenSSL加密，使用openssl enc -aes-256-cbc -in encryptME.txt -out encrypted.txt
        /// </summary>
        /// <param name="plainText">待加密数据</param>
        /// <param name="passphrase">密钥</param>
        /// <returns></returns>
        public static string OpenSSLEncrypt(string plainText, string passphrase)
        {
            // generate salt
            byte[] key, iv;
            // The salt is the first eight UTF-8 bytes of the passphrase, zero-filled when the
            // passphrase is shorter. For example, "abc" gives 61 62 63 followed by five zero
            // bytes. Because the salt comes from the passphrase, the same passphrase always gives
            // the same key and IV.
            var keyBytes = Encoding.UTF8.GetBytes(passphrase);
            byte[] saltBytes = new byte[8];
            Array.Copy(keyBytes, 0, saltBytes, 0, Math.Min(8, keyBytes.Length));
            DeriveKeyAndIV(passphrase, saltBytes, out key, out iv);
            return Convert.ToBase64String(EncryptStringToBytesAes(plainText, key, iv));
        }

        public static string OpenSSLDecrypt(string encrypted, string passphrase)
        {
            byte[] key, iv;
            // 读取salt
            var keyBytes = Encoding.UTF8.GetBytes(passphrase);
            byte[] saltBytes = new byte[8];
            Array.Copy(keyBytes, 0, saltBytes, 0, Math.Min(8, keyBytes.Length));
            // The salt is rebuilt from the passphrase rather than read from the ciphertext, so
            // this only decrypts output from OpenSSLEncrypt made with the same passphrase.
            var cipherBytes = Convert.FromBase64String(encrypted);//加密后转换为byte   

            DeriveKeyAndIV(passphrase, saltBytes, out key, out iv);
            return DecryptStringFromBytesAes(cipherBytes, key, iv);
        }

        /// <summary>
        /// Derives 48 bytes by chained MD5. The first round hashes password || salt; each later
        /// round hashes the previous digest || password || salt. Each round adds 16 bytes, so three
        /// rounds run. Bytes 0–31 become the 256-bit key and bytes 32–47 the 16-byte IV.
        /// </summary>
        private static void DeriveKeyAndIV(string passphrase, byte[] salt, out byte[] key, out byte[] iv)
        {
            // 生成key和iv
            List<byte> concatenatedHashes = new List<byte>(48);

            var passwordBytes = Encoding.UTF8.GetBytes(passphrase);
            byte[] password = new byte[passwordBytes.Length + 8];//加盐8个字节
            Array.Copy(passwordBytes, 0, password, 0, passwordBytes.Length);
            // Only the first eight salt bytes are appended, so a salt shorter than eight bytes
            // makes Array.Copy throw.
            Array.Copy(salt, 0, password, passwordBytes.Length, 8);
            MD5 md5 = MD5.Create();
            byte[] currentHash = new byte[0];
            while (concatenatedHashes.Count < 48)
            {
                byte[] preHash = new byte[currentHash.Length + password.Length];
                Array.Copy(currentHash, 0, preHash, 0, currentHash.Length);
                Array.Copy(password, 0, preHash, currentHash.Length, password.Length);
                currentHash = md5.ComputeHash(preHash);
                concatenatedHashes.AddRange(currentHash);
            }
            // The split relies on at least 48 bytes having been gathered; the loop guarantees
            // this, as it stops only at 48 or more.
            key = new byte[32];
            iv = new byte[16];
            concatenatedHashes.CopyTo(0, key, 0, 32);
            concatenatedHashes.CopyTo(32, iv, 0, 16);
        }


        /// <summary>
        /// AES-CBC with the library's default 128-bit block and padding. Setting KeySize first and
        /// then Key lets a 16-, 24- or 32-byte key adjust the size; other lengths throw. The IV
        /// must be 16 bytes.
        /// </summary>
        private static byte[] EncryptStringToBytesAes(string plainText, byte[] key, byte[] iv)
        {
            // Declare the stream used to encrypt to an in memory
            // array of bytes.
            MemoryStream msEncrypt = null;

            // 声明RijndaelManaged类的一个新实例
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                //声明并设置加密的键值与初始化向量
                rijAlg.KeySize = 256;
                rijAlg.Mode = CipherMode.CBC;
                rijAlg.Key = key;
                rijAlg.IV = iv;

                // 创建一个加密器。
                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for encryption.
                using (msEncrypt = new MemoryStream())
                {
                    // Disposing the CryptoStream at the end of this block writes the final padded
                    // block into msEncrypt. ToArray is called only after that, and
                    // MemoryStream.ToArray still works once the stream is disposed.
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        //Write all data to the stream.
                        var bytes = Encoding.UTF8.GetBytes(plainText);
                        csEncrypt.Write(bytes, 0, bytes.Length);
                    }
                }
            }


            // Return the encrypted bytes from the memory stream. 
            return msEncrypt.ToArray();
        }
        /// <summary>
        /// Mirrors EncryptStringToBytesAes with the same key size, mode and default padding, so it
        /// decrypts that method's output when given the same key and IV.
        /// </summary>
        private static string DecryptStringFromBytesAes(byte[] cipherText, byte[] key, byte[] iv)
        {
            string plainText;

            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                //声明并设置加密的键值与初始化向量
                rijAlg.KeySize = 256;
                rijAlg.Mode = CipherMode.CBC;
                rijAlg.Key = key;
                rijAlg.IV = iv;
                //用给定的密钥和IV创建解密器。
                using (ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV))
                using (MemoryStream msDecrypt = new MemoryStream())
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Write))
                {
                    // Write the cipher bytes through the decryptor
                    // and read the decrypted bytes from the memory stream.
                    csDecrypt.Write(cipherText, 0, cipherText.Length);
                    // FlushFinalBlock checks and removes the padding. A wrong key, wrong IV or
                    // corrupted input usually makes it throw CryptographicException, and input not
                    // a multiple of 16 bytes always does. The plaintext is read before the streams
                    // are disposed.
                    csDecrypt.FlushFinalBlock();
                    plainText = Encoding.UTF8.GetString(msDecrypt.ToArray());
                }
            }
            return plainText;
        }
    }
}
