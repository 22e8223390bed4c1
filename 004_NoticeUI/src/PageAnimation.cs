namespace NoticeUI
{
    /// <summary>
    /// 頁面顯示/隱藏時的動畫
    /// </summary>
    public enum PageAnimation
    {
        /// <summary>
        /// None is 0, the default for an unset field.
        /// </summary>
        None = 0,
        SlideAndFadeIn = 1,
        SlideAndFadeOut = 2,
    }
}
