using System;
using System.Linq;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// VIP tiering of the account's packages.
    /// </summary>
    public static class VeryConfig
    {
        /// <summary>
        /// Whether one of the packages is a VIP package (its name holds "vip").
        /// </summary>
        public static bool IsVeryVip(string package, string subPackage, string androidPackage)
        {
            return new[] { package, subPackage, androidPackage }.Any(p => p != null && p.IndexOf("vip", StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
