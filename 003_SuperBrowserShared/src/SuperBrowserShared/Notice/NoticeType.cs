namespace SuperBrowserShared.Notice
{
    /// <summary>
    /// Only the toast display is defined.
    /// </summary>
    public enum NoticeType
    {
        Toast
    }
}
