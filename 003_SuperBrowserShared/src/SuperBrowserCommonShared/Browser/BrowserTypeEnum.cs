namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// How a browser runs: Standard is its own core process (RunningBrowserType 1).
    /// </summary>
    public enum BrowserTypeEnum
    {
        Standard = 1,
        IE = 2,
    }
}
