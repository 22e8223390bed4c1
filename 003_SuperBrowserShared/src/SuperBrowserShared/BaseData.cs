namespace SuperBrowserShared
{
    /// <summary>
    /// Look-up of the strings the code hides from a reader. Their table (the obfuscator's resource)
    /// is not recovered, so every entry returns no text (null).
    /// </summary>
    public static class BaseData
    {
        public static readonly byte[] EMPTY_BYTES = new byte[0];

        public static string GetStringInfo(int index)
        {
            return null;
        }
    }
}
