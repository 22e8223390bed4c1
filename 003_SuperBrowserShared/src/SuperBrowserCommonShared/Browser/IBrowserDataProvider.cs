namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// A browser session's data; only the members called so far.
    /// </summary>
    public interface IBrowserDataProvider
    {
        string BrowserId { get; }

        string GetBrowserCPDataTag();
    }
}
