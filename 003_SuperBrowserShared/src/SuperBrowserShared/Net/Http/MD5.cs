using System.Security.Cryptography;
using System.Text;

namespace SuperBrowserShared.Net.Http
{
    public static class MD5
    {
        /// <summary>
        /// MD5 of the UTF-8 text as 32 lower-case hex digits.
        /// </summary>
        public static string hex_md5(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                var sb = new StringBuilder();
                // "x2" writes each byte as two lower-case digits: "abc" gives
                // 900150983cd24fb0d6963f7d28e17f72. A null text throws.
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
