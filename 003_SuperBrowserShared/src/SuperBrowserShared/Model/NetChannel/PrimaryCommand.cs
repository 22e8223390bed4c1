namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// What a group line accelerates: the address (its main node) and protocol; local when the main node can't be reached.
    /// </summary>
    public class PrimaryCommand
    {
        public string HttpUrl { get; set; }
        public string Protocol { get; set; } = "http";
        public bool isLocalAccelerate { get; set; }
    }
}
