namespace RaltaTiaCommonShared.Browser
{
    /// <summary>
    /// Told how a ZalteVo profile browser's launch goes (the Star*BrowseRunning launchers).
    /// </summary>
    public interface IBrowserObserver
    {
        void OnOpenSucceedBrowser(IBrowserDataProvider dataProvider);

        /// <summary>
        /// Reported instead of OnOpenSucceedBrowser. state and msg carry the failure, and netstate
        /// carries the network side.
        /// </summary>
        void OnOpenFailureBrowser(IBrowserDataProvider dataProvider, int state, string msg, string netstate);

        void OnRunningBrowser(IBrowserDataProvider dataProvider, int mode, int progress);

        void OnCloseBrowser(IBrowserDataProvider dataProvider, int state);

        void OnBrowserEnvironmentFinish(IBrowserDataProvider dataProvider, string arguments, int debuggingPort);

        void OnActivat(IBrowserDataProvider dataProvider);
    }
}
