using MessageType = NoticeShared.MessageType;

namespace SuperBrowserShared.Notice
{
    /// <summary>
    /// 推送来的通知（公告、消息、任务提醒），交给通知弹窗显示
    /// </summary>
    public class NoticeInfo
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Date { get; set; }
        public string OperateUrl { get; set; }
        public string FullType { get; set; }
        public string TaskId { get; set; }
        public string PopupType { get; set; }
        public int PopupCount { get; set; }
        public string PushType { get; set; }
        /// <summary>
        /// MessageType comes from NoticeShared; Icon, Priority and DisplayType are this namespace's
        /// enums.
        /// </summary>
        public MessageType MessageType { get; set; }
        public NoticeIcon Icon { get; set; }
        public NoticePriority Priority { get; set; }
        public NoticeType DisplayType { get; set; }

        /// <summary>
        /// Id and title only, for example "42 Update ready"; content and the other fields are left
        /// out.
        /// </summary>
        public override string ToString()
        {
            return Id + " " + Title;
        }
    }
}
