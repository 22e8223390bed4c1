namespace SuperBrowserShared.Config
{
    /// <summary>
    /// The user's client settings that the pages read and change (SystemInfoModule), kept under their
    /// names in settings.cfg (Settings); an unset one reads as its default.
    /// </summary>
    public class SessionConfigManager
    {
        private static readonly SessionConfigManager instance = new SessionConfigManager();

        /// <summary>
        /// One shared instance. The values live in Settings, so this object holds no state of its
        /// own.
        /// </summary>
        public static SessionConfigManager Instance() { return instance; }

        /// <summary>The canvas fingerprint's refresh cycle, in minutes (0: never).</summary>
        public int GetCanvasCycleTime() { return Settings.GetValue("CanvasCycleTime", 0); }

        /// <summary>
        /// The text keys are the saved names. Renaming one makes values already saved read as the
        /// default.
        /// </summary>
        public bool GetNotificationEnabled() { return Settings.GetValue("NotificationEnabled", true); }

        public void SetNotificationEnabled(bool value) { Settings.SetValue("NotificationEnabled", value); }

        public bool GetHardwareAcceleration() { return Settings.GetValue("HardwareAcceleration", true); }

        public void SetHardwareAcceleration(bool value) { Settings.SetValue("HardwareAcceleration", value); }

        /// <summary>
        /// Defaults: RuntimeDebugControl and RustStatus 0; AutoCheckNewVersion and
        /// CloseConfirmation 1.
        /// </summary>
        public int GetRuntimeDebugControl() { return Settings.GetValue("RuntimeDebugControl", 0); }

        public void SetRuntimeDebugControl(int value) { Settings.SetValue("RuntimeDebugControl", value); }

        public int GetRustStatus() { return Settings.GetValue("RustStatus", 0); }

        public void SetRustStatus(int value) { Settings.SetValue("RustStatus", value); }

        public int GetAutoCheckNewVersion() { return Settings.GetValue("AutoCheckNewVersion", 1); }

        public void SetAutoCheckNewVersion(int value) { Settings.SetValue("AutoCheckNewVersion", value); }

        public int GetCloseConfirmation() { return Settings.GetValue("CloseConfirmation", 1); }

        public void SetCloseConfirmation(int value) { Settings.SetValue("CloseConfirmation", value); }

        public int GetDefZoomIndex() { return Settings.GetValue("DefZoomIndex", 0); }

        public void SetDefZoomIndex(int value) { Settings.SetValue("DefZoomIndex", value); }

        /// <summary>
        /// The saved name keeps the spelling "BorwserZoomRatio"; correcting it loses stored values.
        /// </summary>
        public int GetBorwserZoomRatio() { return Settings.GetValue("BorwserZoomRatio", 100); }

        public void SetBorwserZoomRatio(int value) { Settings.SetValue("BorwserZoomRatio", value); }

        /// <summary>
        /// The default is 2, so this setting has at least three values and is not a plain on/off
        /// flag.
        /// </summary>
        public int GetIsPromptForDownload() { return Settings.GetValue("IsPromptForDownload", 2); }

        public void SetIsPromptForDownload(int value) { Settings.SetValue("IsPromptForDownload", value); }

        public int GetWindowRatio() { return Settings.GetValue("WindowRatio", 100); }

        public void SetWindowRatio(int value) { Settings.SetValue("WindowRatio", value); }

        public int GetBookmarkRecommend() { return Settings.GetValue("BookmarkRecommend", 1); }

        public void SetBookmarkRecommend(int value) { Settings.SetValue("BookmarkRecommend", value); }

        /// <summary>
        /// NotificationStatus is a separate key from the bool NotificationEnabled; setting one does
        /// not change the other.
        /// </summary>
        public int GetNotificationStatus() { return Settings.GetValue("NotificationStatus", 1); }

        public void SetNotificationStatus(int value) { Settings.SetValue("NotificationStatus", value); }

        public int GetMaxsize() { return Settings.GetValue("Maxsize", 10); }

        public void SetMaxsize(int value) { Settings.SetValue("Maxsize", value); }

        /// <summary>
        /// Stored apart from IsPromptForDownload; setting one does not change the other.
        /// </summary>
        public bool GetIsShowDownloadConfirm() { return Settings.GetValue("IsShowDownloadConfirm", true); }

        public void SetIsShowDownloadConfirm(bool value) { Settings.SetValue("IsShowDownloadConfirm", value); }
    }
}
