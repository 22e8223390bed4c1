namespace VirtualFile.Utils
{
    public static class Strings
    {
        /// <summary>
        /// True for a string holding something besides white space.
        /// </summary>
        public static bool IsNotBlank(string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }
    }
}
