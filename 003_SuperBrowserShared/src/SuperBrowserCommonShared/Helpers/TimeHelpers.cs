/*
 * Gives the current time as Unix milliseconds; because it uses DateTimeOffset, the value does not
 * depend on the local time zone.
 */
using System;

namespace SuperBrowserCommonShared.Helpers
{
    public static class TimeHelpers
    {
        // 当前时间戳（毫秒）
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }
    }
}
