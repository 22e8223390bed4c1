namespace SuperBrowserCommonShared.Managers
{
    public static class SBWindowFactory
    {
        public const string SB_REQUEST_ID_WINDOW_LOGIN = "window_login";

        /// <summary>
        /// The natively opened window of that name (null when none is open).
        /// </summary>
        public static SBWindow GetBrower(string name)
        {
            return SBWindow.GetSBWindow(name);
        }
    }
}
