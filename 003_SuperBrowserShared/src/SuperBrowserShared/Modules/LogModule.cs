namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// The log module AppHander keeps a field of (never set or read); no members are called.
    /// </summary>
    class LogModule
    {
    }
}
