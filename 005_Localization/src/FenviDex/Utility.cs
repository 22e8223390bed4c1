/*
 * Computes a file's MD5 digest as lowercase hexadecimal text, reading the file through a read-only
 * stream that is closed afterwards.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FenviDex
{
    public class Utility
    {
        /// <summary>
        /// 根据文件的全名称计算MD5
        /// </summary>
        public static string FileMd5(string fullname)
        {
            using (FileStream stream = new FileStream(fullname, FileMode.Open, FileAccess.Read))
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(stream);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // Each byte becomes two lowercase hex digits, so 10 gives 0a and the 16-byte
                    // digest yields 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
