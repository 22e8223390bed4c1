namespace class_library.Util
{
    public static class StringUtil
    {
        //空时用默认值
        public static string IfIsNullOrEmpty(this string value, string defaultValue)
        {
            // Only null and "" fall back to the default. Whitespace is returned as it is.
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
