namespace SuperBrowserShared.Notice
{
    /// <summary>
    /// 机器人推送的提醒
    /// </summary>
    public class AntRobotNoticeInfo : NoticeInfo
    {
        /// <summary>
        /// Robot reminders carry title and remind ids beside the shared notice fields.
        /// </summary>
        public bool IsAntRobotNotice { get; set; }
        public bool AllowExtract { get; set; }
        public string TitleId { get; set; }
        public string RemindId { get; set; }
    }
}
