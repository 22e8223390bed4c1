namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// Reasons a group line reports back.
    /// </summary>
    public static class FeedBackConfig
    {
        public const string INIT_NO_REPONSE = "init_no_response";
    }
}
