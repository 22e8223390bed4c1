using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.IPC;

namespace SuperBrowserCommonShared.Managers
{
    /// <summary>
    /// 发给某个窗口的消息，经程序的 IPC 通道（CoreIPCChanne.SendMsgSelf）送到目标进程（未给进程时为本进程）
    /// </summary>
    public class SBWindowMessage
    {
        public int? ProcessId { get; }
        public string RequestId { get; }
        public SBWindowEnum Window { get; }
        public SBWindowMessageContent Content { get; }
        public string TargetName { get; set; }

        public SBWindowMessage(SBWindowEnum window, SBWindowMessageContent content)
        {
            Window = window;
            Content = content;
        }

        public SBWindowMessage(int processId, string requestId, SBWindowEnum window, SBWindowMessageContent content) : this(window, content)
        {
            ProcessId = processId;
            RequestId = requestId;
        }

        /// <summary>
        /// The content's JSON gets the window, requestId and target keys added. requestId and
        /// target go as JSON null when unset.
        /// </summary>
        public bool Send()
        {
            var data = Content.ToJObject();
            data["window"] = Window.ToString();
            data["requestId"] = RequestId;
            data["target"] = TargetName;
            // The action travels twice: as the channel's action name and inside the data as
            // "action".
            return CoreIPCChanne.SendMsgSelf(Content.Action.ToString(), data, ProcessId);
        }
    }
}
