namespace NoticeUI
{
    /// <summary>
    /// 滑入的方向（從哪一邊進來）
    /// </summary>
    public enum AnimationSlideInDirection
    {
        /// <summary>
        /// No explicit values, so the order fixes the numbers (Left 0 to Bottom 3).
        /// </summary>
        Left,
        Right,
        Top,
        Bottom,
    }
}
