namespace SuperBrowserShared.Notice
{
    /// <summary>
    /// Icon choice for a notice, held in NoticeInfo.Icon.
    /// </summary>
    public enum NoticeIcon
    {
        NoticeOfficialIcon,
        NoticeMessageIcon,
        NoticeTaskIcon,
        INFO_ICON
    }
}
