namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// A browser's debugging endpoint on 127.0.0.1 (IBrowserDataProvider.DebugInfo).
    /// </summary>
    public class BrowserDebugInfo
    {
        /// <summary>debugging port</summary>
        public int DebuggingPort;
    }
}
