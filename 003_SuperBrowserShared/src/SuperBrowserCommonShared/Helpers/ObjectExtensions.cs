using System;
using System.Collections.Generic;

namespace SuperBrowserCommonShared.Helpers
{
    /// <summary>
    /// Loose conversions of JSON values and boxed settings: null or an unparsable value gives the default.
    /// </summary>
    public static class ObjectExtensions
    {
        public static string ToStr(this object value)
        {
            return value?.ToString() ?? "";
        }

        public static int ToInt(this object value)
        {
            // "42" gives 42; "4.2", "", null and numbers outside the int range give 0.
            return int.TryParse(value.ToStr(), out int result) ? result : 0;
        }

        public static long ToLong(this object value)
        {
            return long.TryParse(value.ToStr(), out long result) ? result : 0;
        }

        public static bool ToBool(this object value)
        {
            string text = value.ToStr();
            // Only "1" or "true" in any case are true, the same rule as JsonExtention.GetBool.
            return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static bool IsBlank(this IntPtr handle)
        {
            return handle == IntPtr.Zero;
        }

        public static string GetStr(this Exception ex)
        {
            // Only the type name, such as IOException; the message and stack trace are left out.
            return ex.GetType().Name;
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }
    }
}
