namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// What a browser core is started with: its exe and the command line built for the profile.
    /// </summary>
    public class BrowserMsg
    {
        public string ExePath;
        public string Arguments;
        public int DebuggingPort;
    }
}
