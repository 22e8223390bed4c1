using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The client's message toasts; the ones sent are kept in Sent (no toast window here).
    /// </summary>
    public class MessageDaoImpl
    {
        private static readonly MessageDaoImpl sInstance = new MessageDaoImpl();

        public List<MessageUIEvent> Sent { get; } = new List<MessageUIEvent>();

        public static MessageDaoImpl Init()
        {
            return sInstance;
        }

        public void SendMessage(MessageUIEvent message)
        {
            lock (Sent)
            {
                Sent.Add(message);
            }
        }

        // 打开浏览器设置页（主界面未接入）
        public void doShowBrowserSetting()
        {
        }
    }
}
