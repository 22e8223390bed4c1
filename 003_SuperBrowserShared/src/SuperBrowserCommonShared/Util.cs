using System;
using System.Security.Cryptography;

namespace SuperBrowserCommonShared
{
    /// <summary>
    /// 通用工具：时间戳、安全随机数
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// 当前 Unix 时间戳（毫秒）
        /// </summary>
        public static long GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// 取 [0, max) 之间的安全随机数；max 小于等于 0 时返回 0
        /// </summary>
        public static int NextSecureInt(int max)
        {
            if (max <= 0)
            {
                return 0;
            }
            byte[] bytes = new byte[4];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            // The four bytes read as an unsigned number and reduced modulo max, e.g. 4000000007 %
            // 10 gives 7.
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)max);
        }
    }
}
