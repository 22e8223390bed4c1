namespace SuperBrowserCommonShared.Managers
{
    /// <summary>
    /// Fixed names of the main and tools windows. SBWindow registers and finds windows by name, so
    /// a rename must match everywhere.
    /// </summary>
    public static class GlobalManager
    {
        public const string MainViewWinName = "MainView";
        public const string ToolsWindowName = "Tools";
    }
}
