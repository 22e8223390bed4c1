using System;

namespace FenviDex
{
    public static class GuardExtensions
    {
        /// <summary>
        /// name is optional. When it is null the exception has no ParamName.
        /// </summary>
        public static void CheckEmptyOrNull(this string value, string name = null)
        {
            // Whitespace passes this check.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("value is null or empty", name);
            }
        }

        public static void CheckNull(this object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// Same test as CheckEmptyOrNull, but it returns the result instead of throwing.
        /// </summary>
        public static bool IsEmptyOrNull(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
