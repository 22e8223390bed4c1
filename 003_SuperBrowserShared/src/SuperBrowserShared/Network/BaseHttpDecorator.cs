/*
 * Supplies default request and response hooks that concrete HTTP decorators override, plus shared
 * text-encoding helpers. DecorateUrl, DecorateRequestHeaders, DecorateRequestBody and
 * DecorateResponseBody all return their input unchanged, so a subclass overrides only the stage it
 * needs to alter. Address rewriting runs through the URL function given to the constructor, and
 * cached responses are read from and deleted in BaseURLResponseCache. The static helpers pack text
 * as Base64 zlib or GZip data followed by a fixed marker and the original length, and unpack it by
 * stripping that suffix. A separate pair runs AES-CBC with a key and IV taken from ApiConstant.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Web;
using System.Linq;
using Ionic.Zlib;
using Encoding = System.Text.Encoding;
using ICSharpCode.SharpZipLib.GZip;
using System.Net;

namespace SuperBrowserShared.Network
{
    public abstract class BaseHttpDecorator : IHttpDecorator
    {
        static readonly string TAG = nameof(BaseHttpDecorator);

        /// <summary>
        /// May be null; GetUrl then keeps the address it was given.
        /// </summary>
        private readonly Func<string, string> GetUrlFunc;

        public bool Abort { get; set; } = true;
        public string Result { get; set; }

        public string UrlType { get; private set; }

        private bool _flagA;

        private string _textA;

        private string _textB;

        private readonly bool _flagB;

        public bool EnabledZlibPostData { get; } = true;

        private string GetUrl(string oldUrl = null)
        {
            // If no function is set, or it returns null or empty, the old address is kept as is.
            // Otherwise leading slashes are trimmed, so "/api/x" becomes "api/x" and "//a" becomes
            // "a".
            string text = GetUrlFunc?.Invoke(oldUrl);
            if (string.IsNullOrEmpty(text))
            {
                return oldUrl;
            }
            return text.TrimStart('/');
        }

        private Uri UriHost => new Uri("http://www.4gtv.tv/");

        public BaseHttpDecorator(Func<string, string> getUrlFunc, string modeName = "")
        {
            GetUrlFunc = getUrlFunc;
        }

        /// <summary>
        /// With a null URL function, TransferHttpsUrlEncipher leaves every request path as it was.
        /// </summary>
        protected BaseHttpDecorator() : this(null)
        {
        }

        /// <summary>
        /// Key that wraps a V100 session key (BaseServerAPI.TEA_KEY).
        /// </summary>
        protected static readonly string TEA_KEY = BaseServerAPI.TEA_KEY;

        /// <summary>
        /// Encrypts a session-encrypted text again with key (AESCryptoUtil), giving a V100 token.
        /// </summary>
        public string SpecialEncryptString(string data, string key)
        {
            return AESCryptoUtil.EncryptS(data, key);
        }

        /// <summary>
        /// Name of the body field that carries the TEA-wrapped session key.
        /// </summary>
        public string SecKeyName()
        {
            return V100SecKeyDefine.SECKEY;
        }

        /// <summary>
        /// Maps the request's address through this decorator's URL function.
        /// </summary>
        public void TransferHttpsUrlEncipher(TransferHttpsUrlEncipherRequest request)
        {
            // The path is replaced in place on the request object, so the caller sees the mapped
            // value after the call.
            request.Path = GetUrl(request.Path);
        }

        /// <summary>
        /// Closes the answer; requestKey is the address it came from, instanceFlag the server's name.
        /// </summary>
        public void CloseResponse(HttpWebResponse response, string result, Func<string, HttpWebResponse> getResponse, out string instanceFlag, out string requestKey)
        {
            // Server and ResponseUri are read before Close, because the response object is
            // released once it is closed.
            instanceFlag = response.Server;
            requestKey = response.ResponseUri?.ToString();
            response.Close();
        }

        /// <summary>
        /// Default hook that returns the address unchanged; subclasses override it to rewrite it.
        /// </summary>
        public virtual string DecorateUrl(string url, string method, string oldUrl = null)
        {

            return url;
        }

        public virtual string[][] DecorateRequestHeaders(string[][] headers, string absoluteUrl)
        {
            return headers;
        }

        /// <summary>
        /// Default hook that returns the body unchanged and leaves data untouched.
        /// </summary>
        public virtual string DecorateRequestBody(string url, string method, string body, ref string data, string[][] heads, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            return body;
        }

        /// <summary>
        /// Default hook that passes the response body through unchanged.
        /// </summary>
        public virtual string DecorateResponseBody(string url, string method, string[][] requestHeaders, string requestBody, string responseBody, string responseStatusCode, string[][] responseHeaders)
        {
            return responseBody;
        }

        public void DeleteResponseCache(string requestKey)
        {
            BaseURLResponseCache.DeleteResponseCache(requestKey);
        }

        public void GetResponseCache(string requestKey, string[][] headers, out string[][] responseHeaders, out string responseBody, out string responseStatusCode)
        {
            try
            {
                // A ThreadAbortException is rethrown so the abort still reaches the thread. Any
                // other failure sets all three outputs to null, so a failed lookup looks the same
                // as an empty result.
                BaseURLResponseCache.GetResponseCache(requestKey, headers, out responseHeaders, out responseBody, out responseStatusCode);
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                throw ex;
            }
            catch (Exception)
            {
                responseHeaders = null;
                responseBody = null;
                responseStatusCode = null;
            }
        }

        /// <summary>
        /// Returns null whenever api yields anything other than a string.
        /// </summary>
        private static string AESDecryptString(object data)
        {
            object decrypted = api.AESDecryptString(data);
            if (decrypted is string)
            {
                return (string)decrypted;
            }
            return null;
        }

        private static string AESEncryptString(object data)
        {
            object encrypted = api.AESEncryptString(data);
            if (encrypted is string)
            {
                return (string)encrypted;
            }
            return null;
        }

        public virtual void OnRequestError(string url, string method, string requestBody, string message, bool timeout, bool isConnectInternet)
        {
            api.OnRequestError(url, timeout);
        }

        /// <summary>
        /// Encodes the text as gb2312 and converts the bytes to UTF-8 before decoding them.
        /// Characters that gb2312 cannot represent are replaced by the encoding's fallback
        /// character on the first step.
        /// </summary>
        public static string gb2312_utf8(string text)
        {
            //声明字符集   
            System.Text.Encoding utf8, gb2312;
            //gb2312   
            gb2312 = System.Text.Encoding.GetEncoding("gb2312");
            //utf8   
            utf8 = System.Text.Encoding.GetEncoding("utf-8");
            byte[] gb = gb2312.GetBytes(text);
            gb = System.Text.Encoding.Convert(gb2312, utf8, gb);
            //返回转换后的字符   
            return utf8.GetString(gb);
        }

        public static string utf8_gb2312(string text)
        {
            //声明字符集   
            Encoding utf8 = Encoding.GetEncoding("utf-8") ?? throw new ArgumentNullException("utf-8");
            Encoding gb2312 = Encoding.GetEncoding("gb2312") ?? throw new NullReferenceException("gb2312");
            byte[] utf = utf8.GetBytes(text);
            utf = Encoding.Convert(utf8, gb2312, utf);
            //返回转换后的字符
            return gb2312.GetString(utf);
        }

        /// <summary>
        /// These Base/Request/Respone wrappers route to the helpers below. The zlib and GZip ones
        /// compress and add a suffix rather than run a cipher.
        /// </summary>
        protected static string BaseAESEncryptString(string data, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            return SpecialAESEncryptString(data, paddingMode);
        }

        protected static string BaseAESEncryptGZipString(string data, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            return SpecialAESEncryptGZipString(data, paddingMode);
        }

        protected static string RequestEncrypt(string data)
        {
            return SpecialAESEncryptZlibString(data);
        }

        protected static string RequestDecrypt(string data)
        {
            return SpecialAESDecryptZlibString(data);
        }

        protected static string ResponeEncrypt(string data)
        {
            return SpecialAESEncryptZlibString(data);
        }

        protected static string ResponeDecrypt(string data)
        {
            return SpecialAESDecryptZlibString(data);
        }

        protected static string BaseAESDecryptString(string data)
        {
            return SpecialAESDecryptString(data);
        }

        protected static string BaseAESDecryptGZipString(string data)
        {
            return SpecialAESDecryptGZipString(data);
        }

        /// <summary>
        /// AES-CBC with a Base64 key from ApiConstant.Specialkey. The same key and IV derivation
        /// must match SpecialAESDecryptString or the bytes will not round-trip.
        /// </summary>
        protected static string SpecialAESEncryptString(string data, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Key = Convert.FromBase64String(ApiConstant.Specialkey);
            rijndaelManaged.Mode = CipherMode.CBC;
            rijndaelManaged.Padding = paddingMode;
            byte[] array = Convert.FromBase64String(ApiConstant.Specialiv);
            byte[] iv = new byte[array.Length];
            // The real IV is the stored Base64 IV with every byte XORed with 59. Decryption
            // repeats the same step.
            for (int i = 0; i < array.Length; i++)
            {
                iv[i] = (byte)(array[i] ^ 59);
            }
            rijndaelManaged.IV = iv;
            return Convert.ToBase64String(rijndaelManaged.CreateEncryptor(rijndaelManaged.Key, rijndaelManaged.IV).TransformFinalBlock(bytes, 0, bytes.Length));
        }

        protected static string SpecialAESDecryptString(string data)
        {
            byte[] array = Convert.FromBase64String(data);
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Key = Convert.FromBase64String(ApiConstant.Specialkey);
            rijndaelManaged.Mode = CipherMode.CBC;
            // Decryption always uses Zeros padding, whatever padding mode was used to encrypt.
            rijndaelManaged.Padding = PaddingMode.Zeros;
            byte[] maskedIv = Convert.FromBase64String(ApiConstant.Specialiv);
            byte[] iv = new byte[maskedIv.Length];
            for (int i = 0; i < maskedIv.Length; i++)
            {
                iv[i] = (byte)(maskedIv[i] ^ 59);
            }
            rijndaelManaged.IV = iv;
            return Encoding.UTF8.GetString(rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV).TransformFinalBlock(array, 0, array.Length));
        }

        public static string SpecialAESEncryptZlibString(string data, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                // When the whole text is exactly two UTF-8 bytes matching a gzip (31,139) or zlib
                // (120,x) header pair, it is returned unchanged instead of being compressed.
                if (bytes.Length == 2)
                {
                    byte b = bytes[0];
                    byte b2 = bytes[1];
                    if ((b == 31 && b2 == 139) || (b == 120 && (b2 == 1 || b2 == 94 || b2 == 156 || b2 == 218)))
                    {
                        return data;
                    }
                }
                // leaveOpen is true so memoryStream survives disposal of the ZlibStream. Disposing
                // it flushes the final compressed block before the buffer is read.
                using (ZlibStream zlibStream = new ZlibStream(memoryStream, CompressionMode.Compress, CompressionLevel.BestCompression, true))
                {
                    zlibStream.Write(bytes, 0, bytes.Length);
                }
                byte[] buffer = memoryStream.GetBuffer();
                // GetBuffer returns the whole internal array, so Position bounds the written
                // bytes. The suffix is the marker plus data.Length in UTF-16 chars, not bytes. For
                // example, "hello" ends in marker + "5", but "é" ends in "1" even though it is 2
                // UTF-8 bytes.
                return Convert.ToBase64String(buffer, 0, (int)memoryStream.Position) + "bae6cb6160d6a54b" + data.Length;
            }
        }

        protected static string SpecialAESDecryptZlibString(string data)
        {
            // The greedy group takes everything before the last marker that is followed only by
            // digits. The length digits are discarded, not checked.
            data = Regex.Match(data, "(.*)bae6cb6160d6a54b(\\d+)$").Groups[1].Value;
            byte[] buffer = Convert.FromBase64String(data);
            using (ZlibStream stream = new ZlibStream(new MemoryStream(buffer), CompressionMode.Decompress))
            {
                // The StreamReader decodes the inflated bytes as UTF-8 by default, which matches
                // the encoding used in SpecialAESEncryptZlibString.
                return new StreamReader(stream).ReadToEnd();
            }
        }

        protected static string SpecialAESDecryptGZipString(string data)
        {
            // Strips the same marker-and-length suffix as the zlib path before Base64-decoding the
            // GZip data.
            data = Regex.Match(data, "(.*)bae6cb6160d6a54b(\\d+)$").Groups[1].Value;
            using (GZipInputStream stream = new GZipInputStream(new MemoryStream(Convert.FromBase64String(data))))
            {
                return new StreamReader(stream).ReadToEnd();
            }
        }

        protected static string SpecialAESEncryptGZipString(string data, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                // The header check runs only for inputs longer than 10 bytes. Shorter text is
                // always compressed.
                if (bytes.Length > 10)
                {
                    byte b = bytes[0];
                    byte b2 = bytes[1];
                    if ((b == 31 && b2 == 139) || (b == 120 && (b2 == 1 || b2 == 94 || b2 == 156 || b2 == 218)))
                    {
                        return data;
                    }
                }
                using (GZipOutputStream gZipOutputStream = new GZipOutputStream(memoryStream))
                {
                    gZipOutputStream.Write(bytes, 0, bytes.Length);
                    // Closing the GZip stream writes its trailer and also closes memoryStream.
                    // ToArray still works on a closed MemoryStream, so the full output is
                    // captured.
                    gZipOutputStream.Close();
                    memoryStream.Close();
                    return Convert.ToBase64String(memoryStream.ToArray()) + "bae6cb6160d6a54b" + data.Length;
                }
            }
        }

        /// <summary>
        /// Default is true for every address; subclasses override it per URL.
        /// </summary>
        public virtual bool UsedRust(string url)
        {
            return true;
        }

        public virtual SecKeyType SecKeyType()
        {
            // Default key type for decorators that do not override it.
            return Network.SecKeyType.Special;
        }
    }
}
