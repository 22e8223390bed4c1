namespace SuperBrowserCommonShared.Helpers
{
    public static class JsonHelpers
    {
        /// <summary>
        /// Behaves like FileHelpers.DeleteFile: it gives false on failure and doesn't throw.
        /// </summary>
        public static bool DeleteJsonFile(string path)
        {
            return FileHelpers.DeleteFile(path);
        }
    }
}
