namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The election server's status of a line it found (our own value; the first commit names none).
    /// </summary>
    public static class LineQueryResponseStatus
    {
        public const string Normal = "normal";
    }
}
