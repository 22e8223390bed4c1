namespace SuperBrowserCommonShared
{
    /// <summary>
    /// Paths, user and flags of the running program for the common code (SuperBrowserShared.Global.AppHander).
    /// </summary>
    public interface IAppHander
    {
        bool IsAppExit { get; }
        string LogPath { get; }
        string TempLogPath { get; }
        string LogPathRoot { get; }
        string LocalGatewayLogPath { get; }
        string CachePath { get; }
        string UserName { get; }
        string UserId { get; }
        long RuningMSTime { get; }
        int DefaultDebuggingPort { get; }
        bool IsRunWebDriver { get; }
        bool HasMultipleApp { get; }
        string InstallBit { get; }
        string GetClientLogPath(string userId);
        void NotifyPrintLog(LogInfo info);
    }
}
