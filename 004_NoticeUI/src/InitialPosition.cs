namespace NoticeUI
{
    /// <summary>
    /// 視窗在工作區的角落；名稱與 NoticeInfo.NoticeUIStartPosition 一一對應
    /// </summary>
    public enum InitialPosition
    {
        RightBottom,
        LeftBottom,
        RightTop,
        LeftTop,
    }
}
