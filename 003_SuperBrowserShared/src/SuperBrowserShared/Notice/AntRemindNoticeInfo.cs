namespace SuperBrowserShared.Notice
{
    /// <summary>
    /// 其它类型的提醒
    /// </summary>
    public class AntRemindNoticeInfo : NoticeInfo
    {
        /// <summary>
        /// Marks a notice of this kind; the shared NoticeInfo fields carry its content.
        /// </summary>
        public bool IsAntRemindNotice { get; set; }
    }
}
