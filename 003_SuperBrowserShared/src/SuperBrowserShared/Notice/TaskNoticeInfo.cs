namespace SuperBrowserShared.Notice
{
    /// <summary>
    /// 任务提醒（小黄条）
    /// </summary>
    public class TaskNoticeInfo : NoticeInfo
    {
        /// <summary>
        /// Marks a task reminder; Notification still shows it as a plain information notice.
        /// </summary>
        public bool IsTaskNotice { get; set; }
    }
}
