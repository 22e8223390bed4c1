namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The election server's status of a line it found (a placeholder value).
    /// </summary>
    public static class LineQueryResponseStatus
    {
        public const string Normal = "normal";
    }
}
