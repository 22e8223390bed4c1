namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Field names of a V100 POST body.
    /// </summary>
    public static class V100PostBodyIndex
    {
        public const string TOKEN_INDEX = "token";
    }
}
