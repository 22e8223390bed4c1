namespace NoticeUI.Properties
{
    /// <summary>
    /// 設計時用的預設文字；預設圖示是內嵌資源 NoticeUI.Resource.Default.png（空白佔位圖）
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Fixed text that is not localized.
        /// </summary>
        internal static string DefaultTime => "15:30";
        internal static string DefaultAppName => "App Name";
        internal static string DefaultTitle => "Notice Title";
    }
}
