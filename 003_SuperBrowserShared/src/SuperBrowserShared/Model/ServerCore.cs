namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The expected MD5 of the gateway's geo databases, from the last download.
    /// </summary>
    public static class ServerCore
    {
        public static string GeoipSimpleHash;
        public static string GeositeSimpleDBHash;
    }
}
