namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// The log module AppHander keeps a field of (never set or read in the first commit); no members are called.
    /// </summary>
    class LogModule
    {
    }
}
