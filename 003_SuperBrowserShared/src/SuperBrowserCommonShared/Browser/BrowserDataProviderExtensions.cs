namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// The names the store board reads a browser's data under.
    /// </summary>
    public static class BrowserDataProviderExtensions
    {
        extension(IBrowserDataProvider provider)
        {
            public string id => provider.BrowserId;

            /// <summary>the page the browser was started on</summary>
            public string url => provider.Profile?.StarBrowseInfo?.launchUrl;

            /// <summary>no browser data in this build names a group, so every browser is in the default one</summary>
            public string group => null;

            /// <summary>the profile's BrowserStatus: 0 not started, above 0 opening or running, -1 closed or without a profile</summary>
            public int TaskState => provider.Profile == null || provider.Profile.Status >= (short)BrowserProgress.BrowserStatus.Closed ? -1 : provider.Profile.Status;
        }
    }
}
