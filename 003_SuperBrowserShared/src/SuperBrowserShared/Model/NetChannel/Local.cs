namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The last initial line the server gave and how many were given.
    /// </summary>
    public static class Local
    {
        public static string channel_json_similar;
        public static int succ_count;
    }
}
