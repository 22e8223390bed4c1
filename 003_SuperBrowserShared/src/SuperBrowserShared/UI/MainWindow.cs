namespace SuperBrowserShared.UI
{
    public static class MainWindow
    {
        /// <summary>
        /// Set by the main start once reminders can be shown; null until then.
        /// </summary>
        public static ForcePopupWindow ForcePopupWindow { get; set; }
    }
}
