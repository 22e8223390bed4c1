namespace SuperBrowserCommonShared
{
    /// <summary>
    /// One log entry handed to IAppHander.NotifyPrintLog (no code reads its members).
    /// </summary>
    public class LogInfo
    {
    }
}
