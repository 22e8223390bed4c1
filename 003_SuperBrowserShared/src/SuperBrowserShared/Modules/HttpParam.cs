namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// An event for the pages (JsbHttpUtil): its name (url), type and data.
    /// </summary>
    public class HttpParam
    {
        public int type { get; set; }

        public string url { get; set; }

        public object data { get; set; }
    }
}
