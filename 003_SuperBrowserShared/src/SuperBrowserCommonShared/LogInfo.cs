namespace SuperBrowserCommonShared
{
    /// <summary>
    /// One log entry handed to IAppHander.NotifyPrintLog (the first commit reads none of its members).
    /// </summary>
    public class LogInfo
    {
    }
}
