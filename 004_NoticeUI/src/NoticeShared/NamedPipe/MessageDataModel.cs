using NoticeShared;
using System;

namespace NoticeShared.NamedPipe
{
    /// <summary>
    /// 消息数据模型
    /// </summary>
    public class MessageDataModel
    {
        /// <summary>
        /// 要执行的动作
        /// </summary>
        public string Action { get; set; }
        /// <summary>
        /// 消息id
        /// </summary>
        public string MessageId { get; set; }
        /// <summary>
        /// 回调
        /// </summary>
        public string Callback { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public MessageType MessageType { get; set; }
    }
}
