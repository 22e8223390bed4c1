using System;

namespace SuperBrowserShared.Model.NetChannel
{
    public static class ProvinceCity
    {
        /// <summary>
        /// The browser message that asks it to change its IP line: (country, message template,
        /// result, text).
        /// </summary>
        public static readonly Tuple<string, string, string, string> RefreshIp =
            Tuple.Create("", "{\"action\":\"RefreshIp\"}", "refresh", "ip line changed");
    }
}
