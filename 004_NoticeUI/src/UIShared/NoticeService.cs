using System.Collections.Generic;
using Newtonsoft.Json;
using NoticeShared;
using NoticeShared.NamedPipe;
using NoticeUI;

namespace UIShared
{
    /// <summary>
    /// 多條通知窗口共用的通知清單；執行回調 = 把回調送回主程序，再通知發起者
    /// </summary>
    public class NoticeService
    {
        public static NoticeService Instance { get; } = new NoticeService();

        public List<NoticeInfo> Notices { get; } = new List<NoticeInfo>();

        public void Execute(string callback, object sender)
        {
            // The callback goes to the main program first, then to the sender. A sender that is
            // not an ICallbackObserver gets nothing.
            NoticeModel.Send(JsonConvert.SerializeObject(new MessageDataModel { Callback = callback }));
            (sender as ICallbackObserver)?.OnCallback(callback);
        }
    }
}
