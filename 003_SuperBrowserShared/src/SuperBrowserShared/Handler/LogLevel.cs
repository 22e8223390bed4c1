namespace SuperBrowserShared.Handler
{
    /// <summary>
    /// Severity of a reported exception (ExceptionMgr).
    /// </summary>
    public enum LogLevel
    {
        WARN,
        ERROR,
        CRITICAL,
    }
}
