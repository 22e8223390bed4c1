namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// Close modes that are not plain closes (UpdateCloseMode / ExchangeClose).
    /// </summary>
    public enum BrowserCustomExitCode
    {
        Kill = 9,
        ForceKill = 10,
    }
}
