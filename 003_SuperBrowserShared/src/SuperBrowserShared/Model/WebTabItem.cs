namespace SuperBrowserShared.Model
{
    /// <summary>
    /// One tab's address, title, host and connection, plus browserName and seniorVersion.
    /// </summary>
    public class WebTabItem
    {
        public string uri;
        public string title;
        public string host;
        public string connection;
        public string browserName;
        public string seniorVersion;
    }
}
