namespace SuperBrowserCommonShared.Utilities
{
    public static class SbUtils
    {
        /// <summary>
        /// Delegates to UgString.Reverse, so its handling of null or empty text applies here.
        /// </summary>
        public static string GetReverse(string text)
        {
            return SuperBrowserShared.UgString.Reverse(text);
        }
    }
}
