using System;

namespace VirtualFile.Windows
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The time with its offset; an unset time (default) gives the FILETIME epoch, so ToFileTime() is 0.
        /// </summary>
        public static DateTimeOffset ToFileTimeOffset(this DateTime time)
        {
            if (time == default)
                return DateTimeOffset.FromFileTime(0);
            return time.Kind == DateTimeKind.Utc ? new DateTimeOffset(time) : new DateTimeOffset(time.ToUniversalTime());
        }
    }
}
