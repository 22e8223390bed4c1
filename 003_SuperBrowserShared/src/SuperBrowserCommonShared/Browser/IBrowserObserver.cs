namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// Told about browser open, run, close, environment and activate events (BrowserManagerModel.AddBrowserObserver).
    /// </summary>
    public interface IBrowserObserver
    {
        void OnOpenSucceedBrowser(IBrowserDataProvider dataProvider);

        void OnOpenFailureBrowser(IBrowserDataProvider dataProvider, int state, string msg, string netstate);

        void OnRunningBrowser(IBrowserDataProvider dataProvider, int mode, int progress);

        /// <summary>
        /// Called for the closing browser; state is the close state passed by the caller.
        /// </summary>
        void OnCloseBrowser(IBrowserDataProvider dataProvider, int state);

        void OnBrowserEnvironmentFinish(IBrowserDataProvider dataProvider, string arguments, int debuggingPort);

        void OnActivat(IBrowserDataProvider dataProvider);
    }
}
