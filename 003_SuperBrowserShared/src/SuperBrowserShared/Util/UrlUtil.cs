using System;
using System.Security.Cryptography;
using System.Text;

namespace SuperBrowserShared.Util
{
    public static class UrlUtil
    {
        private static readonly Random random = new Random();

        public static int GetRandomNum(int min, int max)
        {
            // Random is not thread-safe, so all callers share one instance under a lock; max is
            // exclusive.
            lock (random)
            {
                return random.Next(min, max);
            }
        }

        /// <summary>
        /// The link label of a host: the first 8 hex digits of its lowercase MD5.
        /// </summary>
        public static string GenerateLink(string host)
        {
            if (string.IsNullOrEmpty(host))
            {
                return null;
            }
            using (var md5 = MD5.Create())
            {
                // BitConverter writes upper-case hex with dashes, hence the Replace and final
                // ToLower; the host is lowered first, so its case never changes the label.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(host.ToLower()))).Replace("-", "").Substring(0, 8).ToLower();
            }
        }
    }
}
