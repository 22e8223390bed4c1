using System;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Clock of the client, in Unix milliseconds.
    /// </summary>
    public class TimeAdjustmentUtil
    {
        public static TimeAdjustmentUtil Instance { get; } = new TimeAdjustmentUtil();

        public long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
